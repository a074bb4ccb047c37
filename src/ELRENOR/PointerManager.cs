/*
 * Finds which registered Pointable is under the mouse and sends it pointer enter, exit, press,
 * release and click calls. Pointables register in a static list shared by all instances. Each
 * Update converts the mouse position to a world point and GetNewlyPointedObjects picks at most one
 * hit. RemoveUnpointedObjects and AddPointedObjects compare that hit with the previous pointed
 * list to fire exit and enter, then the left button state drives press, click and release. Any set
 * bit in the block mask stops Update entirely; DoClick runs the same steps on demand, with forced
 * button states.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ELRENOR;

namespace ELRENOR
{
    public abstract class PointerManager : Singleton<PointerManager>
    {
        [SerializeField] private Camera myCamera;
        [SerializeField] private bool enableMultiTouch;
        [SerializeField] private bool _debug;
        /// <summary>
        /// Bitmask of eBlockedBy values or other int flags, and any nonzero value blocks Update.
        /// Example: BlockFor(2) and BlockFor(4) give 6, and UnblockFor(2) leaves 4, so input is
        /// still blocked.
        /// </summary>
        private int BlockedBy;
        private bool showBlocks;
        protected List<Pointable> pointedObjects = new List<Pointable>(10);
        protected List<Pointable> newlyPointedObjects = new List<Pointable>(10);
        protected List<Pointable> pressedObjects = new List<Pointable>(10);

        [Flags]
        public enum eBlockedBy
        {
            None = 0,
            BaseGesture = 1 << 0,
            Blocker_UI = 1 << 1,
            Pause_Menu = 1 << 2,
            Minigame_Blocker = 1 << 3
        }

        /// <summary>
        /// Static, so registrations outlive any single manager; OnDestroy and ClearPointableList
        /// empty it.
        /// </summary>
        protected static List<Pointable> pointableObjects = new List<Pointable>(1000);

        /// <summary>
        /// Built on first use from GUI.skin, which is only available during OnGUI; the 1x1 texture
        /// gives labels a translucent black backdrop.
        /// </summary>
        static GUIStyle style
        {
            get
            {
                if (_style == null)
                {
                    _style = new GUIStyle(GUI.skin.label);
                    _style.normal.background = ShadowBackground;
                }

                return _style;
            }
        }

        private static GUIStyle _style;

        private static Texture2D ShadowBackground
        {
            get
            {
                if (shadowBackground)
                {
                    return shadowBackground;
                }

                shadowBackground = new Texture2D(1, 1);
                shadowBackground.SetPixels(new[] { new Color(0.0f, 0.0f, 0.0f, 0.25f) });
                shadowBackground.Apply();
                return shadowBackground;
            }
        }

        private static Texture2D shadowBackground;

        private string _debugText;

        /// <summary>
        /// Yields at most one object. While THMinigameManager.CurrentMinigame is set, nothing is
        /// selected, so the caller's comparison step exits every pointed object.
        /// </summary>
        protected void GetNewlyPointedObjects(Vector2 pointerPosition)
        {
            _debugText = "";
            newlyPointedObjects.Clear();
            if (THMinigameManager.CurrentMinigame != null) return;

            int highestPriority = int.MinValue;
            Pointable bestPriority = null;
            float farthestZ = float.MaxValue;
            Pointable zGuy = null;

            int i = pointableObjects.Count;
            // An override object whose priority beats the best so far becomes the pick if that
            // priority is zero or more, and is skipped otherwise. Every other hit, including an
            // override object that does not beat the best, joins the z contest, where the smallest
            // z wins. Example: overrides at priorities 5 and 3 select 5 in either list order; with
            // no priority pick, hits at z 2 and -1 select -1.
            while (--i >= 0)
            {
                if (pointableObjects[i].HitboxesContainPoint(pointerPosition))
                {
                    if (_debug)
                        _debugText += "\r\n" + pointableObjects[i] + " mouse inside!";
                    if (pointableObjects[i].overridePriority && pointableObjects[i].priority > highestPriority)
                    {
                        if (pointableObjects[i].priority >= 0)
                        {
                            bestPriority = pointableObjects[i];
                            highestPriority = pointableObjects[i].priority;
                        }
                    }
                    else
                    {
                        if (pointableObjects[i].transformCached.position.z < farthestZ)
                        {
                            zGuy = pointableObjects[i];
                            farthestZ = pointableObjects[i].transformCached.position.z;
                        }
                    }
                }
            }

            // A priority pick always wins over the z pick.
            if (bestPriority)
            {
                if (_debug)
                    _debugText += "\r\nselected: " + bestPriority;
                newlyPointedObjects.Add(bestPriority);
                return;
            }

            if (zGuy)
            {
                if (_debug)
                    _debugText += "\r\nselected: " + zGuy;
                newlyPointedObjects.Add(zGuy);
            }
        }

        /// <summary>
        /// Unlike Update, this ignores the block mask. On a forced up, release fires before click,
        /// so objects that were pressed and are still pointed get both calls.
        /// </summary>
        public void DoClick(Vector3 pointerPosition, bool forceButtonDown = false, bool forceButtonUp = false)
        {
            myCamera.ScreenToWorldPoint(pointerPosition);
            // Positions outside the screen are dropped without changing the pointed state; the
            // edges themselves count as inside.
            if (pointerPosition.x < 0 || pointerPosition.y < 0 || pointerPosition.x > Screen.width || pointerPosition.y > Screen.height)
                return;

            Vector3 rayPosition = myCamera.ScreenToWorldPoint(pointerPosition);

            GetNewlyPointedObjects(rayPosition);

            RemoveUnpointedObjects();
            AddPointedObjects();
            if (Input.GetMouseButtonDown(0) || forceButtonDown)
            {
                TriggerOnPressed();
            }

            if (Input.GetMouseButtonUp(0) || forceButtonUp)
            {
                TriggerOnReleased();
                TriggerOnClicked();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Input.multiTouchEnabled = enableMultiTouch;
        }

        private void OnDestroy()
        {
            pointableObjects.Clear();
        }

        protected void Update()
        {
            if (IsBlocked())
                return;
            Vector3 pointerPosition = Input.mousePosition;
            myCamera.ScreenToWorldPoint(pointerPosition);

            if (pointerPosition.x < 0 || pointerPosition.y < 0 || pointerPosition.x > Screen.width ||
                pointerPosition.y > Screen.height)
                return;

            Vector3 rayPosition = myCamera.ScreenToWorldPoint(pointerPosition);

            GetNewlyPointedObjects(rayPosition);

            RemoveUnpointedObjects();
            AddPointedObjects();
            // Here the click fires on press, right after OnPressed; the pressed set is kept until
            // release so the pressed flags can be cleared then.
            if (Input.GetMouseButtonDown(0))
            {
                if (_debug)
                    Debug.Log("#input# mouse down on: " + (newlyPointedObjects.Count > 0 ? newlyPointedObjects[0].ToString() : "NOTHING!") + "  (" + newlyPointedObjects.Count + ")" + _debugText);
                TriggerOnPressed();
                List<Pointable> pressedAtDown = new List<Pointable>(pressedObjects);
                TriggerOnClicked();
                pressedObjects.AddRange(pressedAtDown);
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (_debug)
                    Debug.Log("#input# mouse up");
                TriggerOnReleased();
                pressedObjects.Clear();
            }
        }


        /// <summary>
        /// Iterates backward so RemoveAt does not skip entries; each object no longer under the
        /// pointer gets its exit call once.
        /// </summary>
        protected void RemoveUnpointedObjects()
        {
            int i = pointedObjects.Count;
            while (--i >= 0)
            {
                if (!newlyPointedObjects.Contains(pointedObjects[i]))
                {
                    pointedObjects[i].TriggerOnPointerExit();
                    pointedObjects.RemoveAt(i);
                }
            }
        }

        protected void AddPointedObjects()
        {
            int i = newlyPointedObjects.Count;
            while (--i >= 0)
            {
                if (!pointedObjects.Contains(newlyPointedObjects[i]))
                {
                    newlyPointedObjects[i].TriggerOnPointerEnter();
                    pointedObjects.Add(newlyPointedObjects[i]);
                }
            }
        }

        /// <summary>
        /// The press set is a snapshot of what is pointed at this moment; TriggerOnClicked later
        /// clicks only objects found in both sets.
        /// </summary>
        protected void TriggerOnPressed()
        {
            pressedObjects.Clear();
            pressedObjects.AddRange(pointedObjects);
            int i = pressedObjects.Count;
            while (--i >= 0)
                pressedObjects[i].TriggerOnPressed();
        }

        /// <summary>
        /// Every currently pointed object gets a release, while the pressed flag is cleared on
        /// every object in the press set, including ones the pointer has left.
        /// </summary>
        protected void TriggerOnReleased()
        {
            int i = pointedObjects.Count;
            while (--i >= 0)
                pointedObjects[i].TriggerOnReleased();
            i = pressedObjects.Count;
            while (--i >= 0)
                pressedObjects[i].SetPointableIsPressed(false);
        }

        protected void TriggerOnClicked()
        {
            int i = pointedObjects.Count;
            while (--i >= 0)
            {
                if (pressedObjects.Contains(pointedObjects[i]))
                    pointedObjects[i].TriggerOnClicked();
            }

            pressedObjects.Clear();
        }

        /// <summary>
        /// Registering the same object twice throws an exception naming its hierarchy path;
        /// UIPointable removes before adding to avoid this.
        /// </summary>
        public static void AddPointableObject(Pointable pointable)
        {
            if (pointableObjects.Contains(pointable))
            {
                throw new Exception("Already in pointable list : " + pointable.transform.HierarchyPath(true));
            }
            pointableObjects.Add(pointable);
        }

        /// <summary>
        /// Does not call exit on the removed object and leaves pressedObjects as they are; with no
        /// instance, only the static list changes.
        /// </summary>
        public static void RemovePointableObject(Pointable pointable)
        {
            pointableObjects.Remove(pointable);
            if (!Instance) return;
            Instance.newlyPointedObjects.Remove(pointable);
            Instance.pointedObjects.Remove(pointable);
        }

        public void SetBlockTo(int blocker, bool value)
        {
            if (value)
                BlockFor(blocker);
            else
                UnblockFor(blocker);
        }

        public void BlockFor(int blocker)
        {
            BlockedBy |= blocker;
        }

        public void UnblockFor(int blocker)
        {
            BlockedBy &= ~blocker;
        }

        bool IsBlocked()
        {
            return BlockedBy != 0;
        }

        public bool IsBlockedBy(int blocker)
        {
            return (BlockedBy & blocker) != 0;
        }

        public static void Block(int cause, bool block)
        {
            if (Instance)
                Instance.SetBlockTo(cause, block);
        }

        void OnGUI()
        {
            if (!showBlocks) return;
            string text = GetBlockerList();
            if (!string.IsNullOrEmpty(text))
                GUILayout.Label(text, style);
        }

        /// <summary>
        /// None is never listed, since its zero value matches no bit. Example: a mask of 3 gives "
        /// BaseGesture Blocker_UI"; bits outside the enum still block but are not named.
        /// </summary>
        protected virtual string GetBlockerList()
        {
            string txt = "";
            foreach (eBlockedBy v in Enum.GetValues(typeof(eBlockedBy)))
            {
                if (IsBlockedBy((int)v))
                    txt += " " + v;
            }

            return txt;
        }

        /// <summary>
        /// Cheat entry that reports the blocker names and the registry size, and toggles the
        /// on-screen blocker label drawn in OnGUI.
        /// </summary>
        [CheatFunction(CheatCategory.Global, true)]
        public static void PointableStatus()
        {
            string text = Instance.GetBlockerList();
            if (string.IsNullOrEmpty(text)) text = " Nothing";
            CheatMessages.Display("Blocking :" + text, 0f);
            CheatMessages.Display("Pointable count : " + (pointableObjects == null ? 0 : pointableObjects.Count), 0f);
            Instance.showBlocks = !Instance.showBlocks;
        }

        public static void ClearPointableList()
        {
            pointableObjects.Clear();
        }

        public void UnBlockAll() => BlockedBy = 0;
    }
}
