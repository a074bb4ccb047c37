/*
 * Shows a single arrow pointing at a game button for whichever gameplay hint has the highest
 * priority. While the manager is active and the global option is on, each hint's Update may queue
 * a request every frame. HandleRequests then picks the highest priority, replaces the current hint
 * only if the new one is strictly higher, and clears the queue. Shift start or tutorial start
 * activates the manager. Level end, level leave or intro end deactivates it. The tutorial hint is
 * added at tutorial start and removed once the intro finishes.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using TakeOff.Scripts.Hints;
using UnityEngine;

public class HintManager : Singleton<HintManager>
{
    [SerializeField] protected SpriteRenderer[] spriteRenderers;
    [SerializeField, NotNull] protected Animator animator;

    protected List<GameHint> gameHints = new List<GameHint>();

    [ShowInInspector, ReadOnly] protected GameHint currentHint;
    [ShowInInspector, ReadOnly] protected List<GameHint> hintRequests = new List<GameHint>();

    [ShowInInspector, ReadOnly] protected bool active = false;
    [ShowInInspector, ReadOnly] protected bool showingHint = false;

    private static string globalShowHintsKey = "ShowHints";
    /// <summary>
    /// Persisted per profile and defaults to true, so hints show until the player turns them off.
    /// </summary>
    private static PlayerData.ProfileBool gSHO = new PlayerData.ProfileBool(globalShowHintsKey, true);
    public static bool GlobalShowHintsOption {
        get { return gSHO; }
        // Setting saves the value and, if an instance exists, activates or deactivates each arrow
        // sprite's GameObject. ShowHint and HideHint only toggle the renderers' enabled flag, so
        // the arrows stay hidden while the option is off.
        set { gSHO.Value = value;
            if (Singleton<HintManager>.Instance)
            {
                for (int i = 0; i < Singleton<HintManager>.Instance.spriteRenderers.Length; i++)
                {
                    Singleton<HintManager>.Instance.spriteRenderers[i].gameObject.SetActive(value);
                }
            }
        }
    }

    /// <summary>
    /// State is reset and the hint list is rebuilt on every enable, so a re-enabled manager starts
    /// with fresh hint instances and an empty request queue.
    /// </summary>
    private void OnEnable()
    {
        active = false;
        showingHint = false;
        currentHint = null;
        hintRequests.Clear();

        gameHints.Clear();
        gameHints.Add(new RestockHint());
        gameHints.Add(new StationAskedHint());
        gameHints.Add(new ProductAskedHint());
        gameHints.Add(new TakeOff.Scripts.Hints.MissingProductHint());
        gameHints.Add(new TutorialHint());
        gameHints.Add(new CompoundHint());

        for (int i = 0; i < gameHints.Count; i++)
        {
            gameHints[i].OnEnable();
        }

        // Listeners added inside this context are registered with the manager as owner, which lets
        // OnDisable remove them all in one UnregisterFromAllEvents call.
        using(GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.startOfShift.AddListener(OnStartOfShift);
            events.levelFinished.AddListener(OnLevelFinished);
            events.levelLeft.AddListener(OnLevelFinished);

            events.tutorialStarted.AddListener(OnTutorialStarted);
            events.introFinished.AddListener(OnIntroFinished);
        }
    }

    private void OnIntroFinished()
    {
        active = false;

        // Only the first TutorialHint found is removed and disabled.
        var tutorialHint = gameHints.Find(t => t.GetType() == typeof(TutorialHint));
        if (tutorialHint != null)
        {
            gameHints.Remove(tutorialHint);
            tutorialHint.OnDisable();
        }
    }

    private void OnTutorialStarted()
    {
        active = true;

        var newHint = new TutorialHint();
        gameHints.Add(newHint);
        newHint.OnEnable();
    }

    private void OnDisable()
    {
        // Hiding first clears the current hint's showing flag before the hints unregister their
        // events.
        HideHint();

        foreach (var gameHint in gameHints)
        {
            gameHint.OnDisable();
        }
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        active = true;
    }

    protected void OnLevelFinished()
    {
        active = false;
        HideHint();
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        if (!GlobalShowHintsOption)
        {
            return;
        }

        UpdateGameHints();

        HandleRequests();
    }

    protected void UpdateGameHints()
    {
        for (int i = gameHints.Count - 1; i >= 0; i--)
        {
            gameHints[i].Update();
        }
    }

    protected void HandleRequests()
    {
        if (hintRequests.Count < 1)
        {
            return;
        }

        // Ties keep the earliest request, because only a strictly greater priority replaces the
        // best. Example: priorities 2, 5, 5 select the first 5.
        GameHint bestRequest = hintRequests[0];
        for (int i = 1; i < hintRequests.Count; i++)
        {
            if (hintRequests[i].Priority > bestRequest.Priority)
            {
                bestRequest = hintRequests[i];
            }
        }

        if (currentHint == null)
        {
            currentHint = bestRequest;
            ShowHint();
        }
        else if (bestRequest.Priority > currentHint.Priority)
        {
            // Only a strictly higher priority preempts the current hint. The old hint's flag is
            // cleared so it can request again later.
            currentHint.HidingHint();
            currentHint = bestRequest;
            ShowHint();
        }

        // Unchosen requests are dropped here and must be renewed by their hint's next Update.
        hintRequests.Clear();
    }

    public void RequestShowHint(GameHint gameHint)
    {
        // A hint already queued this frame is not added twice.
        if (gameHint == null || hintRequests.Contains(gameHint))
        {
            return;
        }
        hintRequests.Add(gameHint);
    }

    public void RequestHideHint(GameHint gameHint)
    {
        // Only the hint currently shown can hide the arrow; requests from any other hint are
        // ignored.
        if (gameHint == null || !ReferenceEquals(currentHint, gameHint))
        {
            return;
        }
        HideHint();
    }

    protected void ShowHint()
    {
        if (currentHint == null)
        {
            return;
        }

        // The arrow sits at the button's anchor, offset by -6 on z, with its up axis opposite to
        // the anchor's screen direction so it points toward the button.
        var hintPoint = (AnchorPoint) currentHint.GetGameButtonHint().hintPoint;
        transformCached.position = hintPoint.WorldPosition + new Vector3(0,0,-6);
        transformCached.up = -1 * hintPoint.ScreenDirection;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].enabled = true;
        }
        showingHint = true;

        currentHint.ShowingHint();
    }

    public void RecomputeArrowPosition()
    {
        // Only moves the arrow when a hint is displayed; otherwise nothing is shown.
        if (!showingHint)
        {
            return;
        }
        ShowHint();
    }

    protected void HideHint()
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].enabled = false;
        }
        showingHint = false;

        if (currentHint != null)
        {
            currentHint.HidingHint();
        }

        // Clearing currentHint lets the next HandleRequests show any request without a priority
        // comparison.
        currentHint = null;
    }
}
