/*
 * Drives a hidden mouse that the player can find: an Animator shows it, hides it and plays a found
 * animation through triggers, while a MultipleAppearanceParameters schedule decides when it
 * appears during a shift. OnLevelLoaded stores the shift length and OnStartOfShift starts the
 * schedule with it, so levelLoaded must fire before startOfShift. Found plays a sound, stops the
 * schedule and raises mouseFound once. A cheat can show the mouse for one appearance's duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

[RequireComponent(typeof(Animator))]
public class FindTheMouseGame : ELRENORMono
{
    [SerializeField]
    public MultipleAppearanceParameters appearances;
    
    
    [SerializeField]
    [LocalizedText]
    private string messageMouseFound = "You've found Carl!";
    public string MessageMouseFound
    {
        get { return messageMouseFound; }
        set { messageMouseFound = value; }
    }
    /// <summary>
    /// Set by Found so later clicks are ignored; within this class only CheatShowCoroutine clears
    /// it.
    /// </summary>
    bool found;
    /// <summary>
    /// Copied from the level balancing in OnLevelLoaded; it stays 0 until a level has loaded.
    /// </summary>
    int shiftDuration;
    Animator animator;

    protected void Awake()
    {
        // Cached once so that Show, Hide and Found, including the Hide called from OnEnable, can
        // set triggers.
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        animator.SetTrigger("Show");
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
    }

    public void Hide()
    {
        animator.SetTrigger("Hide");
    }

    public void Found()
    {
        if (found)
        {
            return;
        }
        found = true;
        // The appearance Tick started in OnStartOfShift runs on this component, so this also ends
        // it and no later show or hide overrides the found animation.
        StopAllCoroutines();
        animator.SetTrigger("Found");
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mouseCatchedSFX, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
        GameEventSystem.Events.mouseFound.Invoke(this);
    }

    void OnLevelLoaded(LevelComposition level)
    {
        shiftDuration = level.balancing.serviceDuration;
    }
    void OnEnable()
    {
        // Resets the animator to hidden each time the object is enabled.
        Hide();
        using(GameEventSystem.Context(this))
        {
            EventHolder e = GameEventSystem.Events;
            e.startOfShift.AddListener(OnStartOfShift);
            e.levelLoaded.AddListener(OnLevelLoaded);
        }
    }

    void OnDisable()
    {
		GameEventSystem.UnregisterFromAllEvents(this);
    }

    void CheatShowForDuration()
    {
        StopAllCoroutines();
        StartCoroutine(CheatShowCoroutine());
    }

    IEnumerator CheatShowCoroutine()
    {
        found = false;
        Show();
        // Keeps the mouse visible for one regular appearance's length, counted in level time.
        yield return new WaitForDurationInLevel(appearances.Duration);
        Hide();
    }
    void OnStartOfShift(LevelComposition levelCompo)
    {
        if(appearances != null)
        {
            // The handlers are removed before being added each shift start, so they do not pile up
            // across shifts.
            appearances.show -= Show;
            appearances.hide -= Hide;
            appearances.show += Show;
            appearances.hide += Hide;
            // The shift length passed here comes from the most recent levelLoaded event.
            StartCoroutine(appearances.Tick(shiftDuration));
        }
    }

    [CheatFunction(CheatCategory.InGame)]
    static void ShowMouse()
    {
        FindTheMouseGame mouse = FindObjectOfType<FindTheMouseGame>();
        // Uses Unity's object null check, so an absent mouse is reported instead of being called.
        if(!mouse)
        {
            CheatMessages.Display("No active mouse found".InColor(Color.red));
            return;
        }
        mouse.CheatShowForDuration();
    }
}
