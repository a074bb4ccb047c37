/*
 * Hides its game object in the levels listed in hiddenInThose and shows it in all other levels.
 * Each instance checks itself on Awake and Start against the scheduler's current level. The static
 * helpers walk every LevelVisibility that Resources.FindObjectsOfTypeAll finds, inactive ones
 * included, to apply a level, show all or hide all. Subclasses override ApplyVisibilityFor and
 * SetInvisible to change what hiding means.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ELRENOR;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using ELRENOR.Core;
using Debug = UnityEngine.Debug;
using System.Linq;
using Rect = UnityEngine.Rect;


public class LevelVisibility : ELRENORMono
{
    [SerializeField]
    List<LevelBalancing> hiddenInThose;

    /// <summary>
    /// Creates the list on first use, so callers of this property never get null.
    /// </summary>
    private List<LevelBalancing> HiddenInThose => hiddenInThose ?? (hiddenInThose = new List<LevelBalancing>());

    private static BasePopupDialog dialog;

    private void Awake()
    {
        var levelScheduler = Singleton<LevelScheduler>.Instance;
        // Without a scheduler there is no current level, and the object is kept disabled.
        if (!levelScheduler)
        {
            gameObject.SetActive(false);
            return;
        }

        if (ShouldHide(levelScheduler.CurrentLevel))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnValidate()
    {
        if (hiddenInThose != null)
        {
            //remove null references
            hiddenInThose.RemoveAll(balancing => !balancing);
        }
    }

    private void Start()
    {
        Debug.Log($"{name} Start {gameObject.activeSelf.ToString()}");

        // Start runs only for active objects, so reaching a hidden level here means Awake did not
        // disable it. That case is logged as an error and corrected.
        if (ShouldHide(Singleton<LevelScheduler>.Instance.CurrentLevel))
        {
            Debug.LogError(name + " is active... should not");
            gameObject.SetActive(false);
        }
    }

    public bool ShouldHide(LevelBalancing level)
    {
        // A null level never hides, which is how ShowAll makes everything visible.
        return level && HiddenInThose != null && HiddenInThose.Contains(level); 
    }

    private bool LocationIsDifferent(LevelBalancing level)
    {
        // Outside play mode this is always false. In play mode it is true when no listed level
        // shares the given level's location.
        if (!Application.isPlaying)
            return false;
            
        foreach (LevelBalancing b in HiddenInThose)
        {
            if (b.location == level.location)
            {
                return false;
            }
        }

        return true;
    }
    
    public void SetHiddenFor(LevelBalancing level, bool hidden)
    {
        // Does nothing when the object is already in the requested state, which also keeps
        // duplicates out of the list.
        if (hidden == ShouldHide(level))
            return;

        if (hidden)
            HiddenInThose.Add(level);
        else
            HiddenInThose.Remove(level);
    }

    public bool isHiddenFor(LevelBalancing level)
    {
        if (this.hiddenInThose.Contains(level))
            return true;
        
        return false;
    }

    public virtual bool ApplyVisibilityFor(LevelBalancing level)
    {
        bool shouldHide = ShouldHide(level);

        // True only when the object was active in a level that hides it, so callers can report
        // objects wrongly left active.
        bool activeAndShouldBeInvisible = gameObject.activeSelf && shouldHide && level;

        if (activeAndShouldBeInvisible)
            Debug.LogWarning($"{name} is active when starting level {level.name}");

        gameObject.SetActive(level == null || !shouldHide);
        return activeAndShouldBeInvisible;
    }

    public static void ForAllLevelVisibilityDo(Action<LevelVisibility> action)
    {
        LevelVisibility[] visibilities;
        visibilities = Resources.FindObjectsOfTypeAll<LevelVisibility>();

        foreach (var visibility in visibilities)
        {
            var go = visibility.gameObject;

            action(visibility);
        }
    }

    public static void ApplyAllVisibilitiesFor(LevelBalancing level)
    {
        StringBuilder wrongActiveObjects = null;

        ForAllLevelVisibilityDo((v) =>
        {
            bool wasActive = v.ApplyVisibilityFor(level);
            if (Application.isPlaying && wasActive)
            {
                // The builder is created only when needed, so nothing is logged when every object
                // was already in its expected state.
                wrongActiveObjects = wrongActiveObjects ?? new StringBuilder();
                wrongActiveObjects.AppendFormat(" {0}", v.name);
            }
        });

        if (wrongActiveObjects != null)
            Debug.LogError($"{("Those objects should not be active at startup :\n").InBold().InColor(Color.red)}{wrongActiveObjects}");
    }

    private static void OnQuitDialogAnswer(int choice)
    {
        dialog.Close(() =>
        {
            // Choice 0 stops the level and loads the world map, and only after the dialog has
            // finished closing.
            if (choice == 0)
            {
                LevelScheduler.StopCurrentLevel();
                LevelsManifest.LoadWorldMap();
            }
        });
    }

    public static void ShowAll()
    {
        ForAllLevelVisibilityDo((v) => v.ApplyVisibilityFor(null));
    }
    public static void HideAll()
    {
        ForAllLevelVisibilityDo((v) => v.SetInvisible());
    }
    public virtual void SetInvisible()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Empties the hide list and reactivates the object, making it visible in every level.
    /// </summary>
    public void Clear()
    {
        this.HiddenInThose.Clear();
        this.gameObject.SetActive(true);
    }
    
    public static void OnPostprocessScene()
    {
        // Disables every LevelVisibility through SetInvisible. Location.StartLevel later
        // re-enables the ones that are visible in the loaded level.
        HideAll();
    }
}
