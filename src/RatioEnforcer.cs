/*
 * Base MonoBehaviour for components that switch a screen-ratio constraint on or off through the
 * abstract Enforce. A profile-stored flag, toggled by a cheat, raises a shared static event. In
 * Start each instance subscribes to that event. Inside a GameEventSystem context it also
 * subscribes to level load, location load and popup open and close events, each of which calls
 * Enforce with the matching enforceScreenRatio setting. OnDestroy unregisters the instance from
 * GameEventSystem events.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;

public abstract class RatioEnforcer : MonoBehaviour
{
    /// <summary>
    /// Kept in player profile data under its key, so the cheat's forced or free choice outlives the
    /// session; it defaults to false.
    /// </summary>
    private static PlayerData.ProfileBool enforceRatio = new PlayerData.ProfileBool("ENFORCE_RATIO", false);
    private static readonly UnityEvent cheated = new UnityEvent();

    [UnityEngine.SerializeField] public bool applyWhenEnable;

    protected bool lastEnforce;

    protected abstract void Enforce(bool enforce);

    private static string DisplayEnforceRatio()
    {
        if (enforceRatio)
        {
            return "RATIO :" + "FORCED".InRed();
        }

        return "RATIO :" + "FREE".InBlue();
    }

    [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(DisplayEnforceRatio))]
    static void ToggleRatio()
    {
        enforceRatio.Value = !enforceRatio.Value;
        cheated.Invoke();
    }

    void OnEnable()
    {
        if (applyWhenEnable)
        {
            Enforce(true);
        }
    }

    /// <summary>
    /// Example: a 1920x1080 window gives 1.78, so with maxRatio 2 the method returns true.
    /// targetaspect is set to maxRatio in every case.
    /// </summary>
    public static bool NoCorrectionNeeded(out float targetaspect)
    {
        float windowaspect = (float)Screen.width / (float)Screen.height;
        targetaspect = ScriptableObjectSingleton<ApplicationParameters>.Instance.maxRatio;
        return windowaspect <= targetaspect;
    }

    void Start()
    {
        // Each instance adds its own listener to the static event, so one cheat toggle reaches
        // every enforcer that has started.
        cheated.AddListener(delegate { Enforce(enforceRatio); });
        
        using (var context = GameEventSystem.Context(this))
        {
            var contextEvents = (EventHolder)context;
            contextEvents.levelLoaded.AddListener(delegate(LevelComposition level)
            {
                Enforce(level.balancing.location.enforceScreenRatio);
            });

            contextEvents.startingLocationLoad.AddListener(delegate(Location location)
            {
                Enforce(location.enforceScreenRatio);
            });

            contextEvents.onOpenPopup.AddListener(delegate(PopupBaseWindow p)
            {
                if (p.enforceScreenRatio)
                {
                    Enforce(true);
                }
            });
            contextEvents.onClosedPopup.AddListener(delegate(PopupBaseWindow p)
            {
                if (p.enforceScreenRatio)
                {
                    // Closing a ratio-enforcing popup calls Enforce with the opposite of
                    // lastEnforce, which this base class does not assign itself.
                    Enforce(!lastEnforce);
                }
            });
        }
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
