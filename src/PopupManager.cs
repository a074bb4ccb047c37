/*
 * Tracks popup windows in a static stack, with the bottom window first and the top window last,
 * and opens them from prefabs. PopWindow picks a canvas, reuses an existing instance or
 * instantiates the prefab, and starts opening it. AddOnStack and RemoveFromStack keep one shared
 * blocker under the highest window that uses it, and they hide or show windows covered by a
 * full-screen one. The popup list, blocker, scene loader and loading animator are found or created
 * on first use and cached, and a level-clear event empties everything through Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELRENOR.Core;
using UI;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public static class PopupManager
{
    /// <summary>
    /// While true, IsPlaying is false: PopWindow neither reuses nor instantiates, and AddOnStack
    /// and RemoveFromStack do nothing.
    /// </summary>
    public static bool applicationQuiting;
    public static bool IsPlaying => !applicationQuiting;
    public static string popupListPath => $"{popupListFolder}/PopupList";
    public static string popupListFolder => "Parameters";
    private static PopupList _popupList;

    /// <summary>
    /// Loaded from Resources at Parameters/PopupList on first access. A failed load logs an error,
    /// returns null and is retried on the next access.
    /// </summary>
    public static PopupList popupList
    {
        get
        {
            if (_popupList == null)
            {
                _popupList = Resources.Load<PopupList>(popupListPath);
                if (_popupList == null)
                    Debug.LogError($"Couldn't find popupList at {popupListPath}");
            }
            return _popupList;
        }
    }

    private static List<PopupBaseWindow> _stack;

    public static List<PopupBaseWindow> stack
    {
        get { return _stack ?? (_stack = new List<PopupBaseWindow>()); }
        set { _stack = value; }
    }

    private static PopupManagerSceneLoader _popupSceneLoader;
    private static PopupManagerSceneLoader PopupSceneLoader
    {
        get
        {
            if (_popupSceneLoader == null)
            {
                var sceneLoaderGO = new GameObject("popupSceneLoader");
                _popupSceneLoader = sceneLoaderGO.AddComponent<PopupManagerSceneLoader>();
                Object.DontDestroyOnLoad(sceneLoaderGO);
            }
            return _popupSceneLoader;
        }
    }
    /// <summary>
    /// Looks for the canvas by the "MainCanvas" tag, then by that name, taking a Canvas on the
    /// object or its children. Failing that, it warns and takes any Canvas in the scene, and it can
    /// still return null.
    /// </summary>
    public static Canvas FindMainCanvas()
    {
        GameObject mainCanvasGo = GameObject.FindGameObjectWithTag("MainCanvas");
        // check if we have a user-assigned MainCanvas (for popup instantiation scene context)
        if (mainCanvasGo == null)
        {
            mainCanvasGo = GameObject.Find("MainCanvas");
        }

        Canvas mainCanvas = null;
        if (mainCanvasGo != null)
        {
            mainCanvas = mainCanvasGo.GetComponent<Canvas>();
            if (mainCanvas == null)
                mainCanvas = mainCanvasGo.GetComponentInChildren<Canvas>();
        }

        if (mainCanvas == null)
        {
            Debug.LogWarning("Failed to find MainCanvas");
            mainCanvas = Object.FindObjectOfType<Canvas>();
        }

        return mainCanvas;
    }

    private static GameObject _loadingCanvasGameObject;

    /// <summary>
    /// A failed lookup is not cached, so GameObject.Find runs again on every access until the
    /// canvas exists.
    /// </summary>
    private static GameObject LoadingCanvasGameObject
    {
        get
        {
            if (_loadingCanvasGameObject == null)
            {
                _loadingCanvasGameObject = GameObject.Find("LoadingCanvas");
                if (!_loadingCanvasGameObject)
                    Debug.LogWarning("Failed to find Loading Canvas");
            }
            return _loadingCanvasGameObject;
        }
    }

    private static Animator _loadingAnimator;
    private static Animator loadingAnimator
    {
        get
        {
            if (_loadingAnimator == null)
            {
                if (LoadingCanvasGameObject)
                    _loadingAnimator = LoadingCanvasGameObject.GetComponent<Animator>();
                else Debug.LogWarning("Failed to find Loading Canvas");
            }

            return _loadingAnimator;
        }
    }

    /// <summary>
    /// Runs once before the class is first used. It subscribes OnClearLevel and, through the
    /// popupList getter, loads the popup list.
    /// </summary>
    static PopupManager()
    {
        GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, popupList);
    }

    static void OnClearLevel()
    {
        Clear();
    }

    private static UI_Blocker _blocker;

    /// <summary>
    /// Instantiated from popupList.Blocker under the main canvas. Once destroyed, the blocker tests
    /// false and is rebuilt on the next call.
    /// </summary>
    private static UI_Blocker GetBlocker()
    {
        if (!_blocker)
        {
            _blocker = UI_Helper.PopUIPrefabWithAnchors<UI_Blocker>(popupList.Blocker, FindMainCanvas().transform);
        }

        return _blocker;
    }

    public static void SetBlockerSiblingIndex(int i)
    {
        if (_blocker)
            _blocker.transform.SetSiblingIndex(i);
    }

    /// <summary>
    /// Needs exactly one prefab of type T under Resources/Popups; finding none or several throws,
    /// and the message lists the names of the duplicates. Unlike the prefab overload, this one
    /// defaults to strict type matching for reuse.
    /// </summary>
    public static T PopWindow<T>(bool strictTypeReuse = true) where T : PopupBaseWindow
    {
        var foundDatas = Resources.LoadAll<T>("Popups");
        if (foundDatas.Length == 0)
            throw new Exception("No " + typeof(T).Name + " found in Resources/Popups");
        if (foundDatas.Length > 1)
        {
            var message = "More than one popup of type " + typeof(T).Name + "found in Resources/Popups";
            foreach (var popup in foundDatas)
            {
                message += "\n- " + popup.name;
            }
            throw new Exception(message);
        }

        return PopWindow(foundDatas[0], strictTypeReuse);
    }

    public static void PopWindowFromScenePath<T>(ScenePath scenePath, bool strictTypeReuse = false, Canvas wantedCanvas = null) where T : MonoBehaviour
    {
        PopupSceneLoader.PopFromScenePath<T>(scenePath);
    }

    public static T PopWindow<T>(T prefabPopup, bool strictTypeReuse = false, Canvas wantedCanvas = null, bool forceNoBlocker = false) where T : MonoBehaviour
    {
        T tempInst = default(T);
        var temp_popupsCanvas = wantedCanvas ? wantedCanvas : FindMainCanvas();
        if (!temp_popupsCanvas) return default(T);

        RectTransform rectToCopy = prefabPopup.GetComponent<RectTransform>();
        var popupBaseWindow = prefabPopup as PopupBaseWindow;
        if (popupBaseWindow)
        {
            //canvas
            var canvasPath = popupBaseWindow.OverrideParentCanvas();
            // A canvas path set by the window redirects the popup. A child of the chosen canvas at
            // that path wins; otherwise the path is looked up scene-wide.
            if (!string.IsNullOrEmpty(canvasPath))
            {
                //priorité à une canvas child!
                Transform childTr = temp_popupsCanvas.transform.Find(canvasPath);
                if (childTr)
                    temp_popupsCanvas = childTr.GetComponentInChildren<Canvas>();
                else
                    temp_popupsCanvas = GameObject.Find(canvasPath).GetComponent<Canvas>();
            }
            // Reuse also searches inactive children. Strict matching uses the prefab's exact
            // runtime type, so a subclass instance is not taken; non-strict matching takes the
            // first T of any subtype.
            if (IsPlaying && popupBaseWindow.IsReusable())
            {
                tempInst = strictTypeReuse ?
                    temp_popupsCanvas.gameObject.GetComponentInChildren(prefabPopup.GetType(), true) as T :
                    temp_popupsCanvas.gameObject.GetComponentInChildren<T>(true);
                if (tempInst && tempInst.enabled)
                    Debug.LogWarning("Reusing an already active Popup (" + tempInst.name + ").", tempInst);
            }

            if (IsPlaying && popupBaseWindow.UsesLoadingScreen())
                ShowLoadingScreen();
        }

        //if has already been spawned we won't re-add it to the stack,
        if (!tempInst && IsPlaying)
            tempInst = UI_Helper.PopUIPrefabWithAnchors<T>(prefabPopup, temp_popupsCanvas.transform);

        var popupWindowInst = tempInst as PopupBaseWindow;
        // Popup windows stay inactive here and are handed to OpenThenEnableCanvasAtNextFrame;
        // other behaviours are simply activated below.
        if (popupWindowInst)
            tempInst.gameObject.SetActive(false);

        tempInst.gameObject.transform.SetAsLastSibling();

        // Copies the prefab's RectTransform onto the instance, so a reused window gets the
        // prefab's layout back.
        UI_Helper.ApplyRectTransformOnGameObject(tempInst.gameObject, rectToCopy);

        // delay the OnOpen (because of some logic calculations maybe to be done first)
        if (popupWindowInst)
        {
            bool usesBlocker = popupWindowInst.UsesBlocker();
            // forceNoBlocker switches the blocker off only around the opening call and restores
            // the earlier setting afterwards, so later opens of the same window use its own
            // setting.
            if (forceNoBlocker)
                popupWindowInst.SetUsesBlocker(false);

            popupWindowInst.OpenThenEnableCanvasAtNextFrame();

            if (forceNoBlocker)
                popupWindowInst.SetUsesBlocker(usesBlocker);
        }
        else
        {
            tempInst.gameObject.SetActive(true);
        }
        return tempInst;
    }

    /// <summary>
    /// Moves every UnBlocable window to the top while keeping their relative order. The last entry
    /// is never checked. After a move, i shrinks so moved windows are not revisited, and count
    /// steps back to recheck the slot that shifted. Example: [A, U, B] with U unblocable becomes
    /// [A, B, U].
    /// </summary>
    public static void SetUnblocableWindowsOnTop()
    {
        for (int i = stack.Count - 1, count = 0; count < i; count++)
        {
            PopupBaseWindow window = stack[count];
            if (!window.UnBlocable) continue;

            stack.RemoveAt(count);
            stack.Add(window);
            window.transform.SetAsLastSibling();
            i--;
            count--;
        }
    }

    /// <summary>
    /// A window that uses a blocker opens it in the window's colour. A window already on the stack
    /// moves to the top instead of being added twice. A full-screen window hides every other entry,
    /// including the blocker when it is on the stack.
    /// </summary>
    public static void AddOnStack(PopupBaseWindow newWindow)
    {
        if (!IsPlaying) return;
        if (newWindow.UsesBlocker())
        {
            GetBlocker();
            _blocker.Open();
            _blocker.SetColor(newWindow.BlockerColor());
        }

        if (stack.Contains(newWindow))
        {
            PutOnTopOfStack(newWindow);
        }
        else
        {
            stack.Add(newWindow);
            newWindow.transform.SetAsLastSibling();
        }
        if (newWindow.IsFullScreen())
        {
            foreach (var window in stack)
            {
                if (window != newWindow)
                {
                    window.SetVisible(false);
                }
            }
        }
    }

    /// <summary>
    /// Matches the exact type only, so subclasses of T are skipped; returns the lowest match, or
    /// null.
    /// </summary>
    public static T GetFromStack<T>()
        where T : PopupBaseWindow
    {
        foreach (var popupBaseWindow in stack)
        {
            if (popupBaseWindow.GetType() == typeof(T))
            {
                return (T)popupBaseWindow;
            }
        }
        return default(T);
    }

    private static void PutOnTopOfStack(PopupBaseWindow window)
    {
        if (!stack.Contains(window)) return;

        stack.Remove(window);
        stack.Add(window);
        window.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Ignored while quitting and for blocker types. Removing a window that is not on top only logs
    /// a warning.
    /// </summary>
    public static void RemoveFromStack(PopupBaseWindow windowToRemove)
    {
        if (!IsPlaying) return;
        if (windowToRemove.GetType().DerivesFrom(typeof(UI_Blocker))) return;

        if (stack.IndexOf(windowToRemove) != stack.Count - 1)
            Debug.LogWarning("Removing window " + windowToRemove.name + " that is not on top of the stack");

        string s = "Closing " + windowToRemove.name + "...\nStack:";
        for (int i = 0; i < stack.Count; i++)
        {
            s += "\n" + i + ":" + stack[i].name + " #" + stack[i].transform.GetSiblingIndex();
        }

        int? blockerIdx = null;
        if (_blocker)
        {
            // Scans down from the top, skipping the window being removed. Windows without a
            // blocker are passed over unless they are full-screen, which ends the search and
            // leaves blockerIdx null.
            int i = stack.Count;
            while ((i = i - 1) >= 0)
            {
                var w = stack[i];
                if (w == windowToRemove)
                {
                    s += "\nIndex to remove : ".InColor(Color.blue) + i;
                    continue;
                }
                if (!w.UsesBlocker())
                {
                    if (w.IsFullScreen())
                        break;
                    continue;
                }
                int idx = Mathf.Max(0, w.transform.GetSiblingIndex());
                // When the blocker sits below the window, taking it out shifts the window down
                // one, hence the decrement. Example: blocker at sibling 2, window at 5. idx
                // becomes 4; removing the blocker moves the window to 4, and inserting the blocker
                // at 4 pushes the window back to 5, directly above it.
                if (idx > _blocker.transform.GetSiblingIndex())
                    idx--;
                _blocker.transform.SetSiblingIndex(idx);
                blockerIdx = i;
                break;
            }
        }

        s += "\nBlocker Index " + blockerIdx;

        int currIdx = stack.IndexOf(windowToRemove);
        // Shows the windows below the removed one again, stopping after the nearest full-screen
        // window, which still hides the ones beneath it.
        while ((currIdx = currIdx - 1) >= 0)
        {
            var window = stack[currIdx];
            window.SetVisible(true);
            if (window.IsFullScreen())
                break;
        }
        stack.Remove(windowToRemove);
        // The blocker leaves the stack here. It is re-inserted at the recorded index, or appended
        // when that index is past the end of the shortened list; with no recorded index it is
        // closed.
        if (_blocker != null)
        {
            stack.Remove(_blocker);
        }

        if (blockerIdx.HasValue)
        {
            int idx = blockerIdx.Value;
            Debug.Log(s);
            if (stack.InRange(idx))
            {
                stack.Insert(idx, _blocker);
            }
            else
            {
                stack.Add(_blocker);
            }
        }
        else if (_blocker)
        {
            _blocker.Close();
        }
    }

    /// <summary>
    /// immediate selects the "OpenImmediate" trigger instead of "Open"; without an animator nothing
    /// happens.
    /// </summary>
    public static void ShowLoadingScreen(bool immediate = false)
    {
        if (loadingAnimator == null) return;
        if (immediate)
            loadingAnimator.SetTrigger("OpenImmediate");
        else
            loadingAnimator.SetTrigger("Open");
    }

    public static void HideLoadingScreen()
    {
        if (loadingAnimator == null) return;
        loadingAnimator.SetTrigger("Close");
    }

    public static void ToggleLoadingThingy(bool active)
    {
        LoadingCanvasGameObject.SetChildrenActive(active);
    }

    /// <summary>
    /// Destroys every stacked window that is not reusable, except the blocker. Reusable windows
    /// stay in the scene but are dropped from the stack. Object.Destroy takes effect at the end of
    /// the frame.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < stack.Count; i++)
        {
            if (stack[i] != _blocker && !stack[i].IsReusable())
                Object.Destroy(stack[i].gameObject);
        }

        //if blocker singleton still exists (it wasn't destroyed in MM_scene)
        if (_blocker)
        {
            DestroyBlocker();
        }

        stack.Clear();
    }

    /// <summary>
    /// The _blocker field keeps its reference, but once the object is destroyed it tests false, so
    /// GetBlocker builds a new one.
    /// </summary>
    public static void DestroyBlocker()
    {
        if (!_blocker) return;
        stack.Remove(_blocker);
        Object.Destroy(_blocker.gameObject);
    }
}
