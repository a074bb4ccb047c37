/*
 * Asset describing a mini-game as an ordered list of gesture parameters, which Play hands to a new
 * SimpleGameRunner on its own GameObject. A static flag shared by all instances gates Play. Level
 * ready and outro start open it, while outro end closes it. Level clearing, loading screens and
 * end of shift also close it, and those resets cancel and forget every tracked runner. Event
 * listeners live from OnEnable to OnDisable.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class SimpleGame : ResultGame
{
    /// <summary>
    /// Static, so a single level event opens or closes games for every SimpleGame asset at once.
    /// </summary>
    private static bool _allowSimpleGames;
    [FormerlySerializedAs("gesturesParameters"), SerializeField, HideIf(nameof(HideNormalGestures))]
    private GestureParameters[] _gestureParameters;
    public virtual GestureParameters[] gesturesParameters => _gestureParameters;

    public List<SimpleGameRunner> RunningSimpleGames { get; private set; }

    protected virtual bool HideNormalGestures => false;

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.endOfShift.AddListener(OnEndOfShift);
            events.levelReady.AddListener(OnLevelReady);
            events.requestOpenLoadingScreen.AddListener(OnLoadingScreen);
            events.onClearLevel.AddListener(ClearLevel);
            events.outroStarted.AddListener(OnOutroStarted);
            events.outroFinished.AddListener(OnOutroFinished);
        }
    }

    private void ClearLevel()
    {
        ResetAllRunningSimpleGames();
    }

    private void OnLoadingScreen()
    {
        ResetAllRunningSimpleGames();
    }

    /// <summary>
    /// The list is created only in OnLevelReady; a reset arriving before any level is ready only
    /// blocks the games.
    /// </summary>
    private void ResetAllRunningSimpleGames()
    {
        _allowSimpleGames = false;
        if (RunningSimpleGames == null)
        {
            return;
        }
        foreach (var simpleGameRunner in RunningSimpleGames)
        {
            // Cancel closes the open popup and destroys the runner's object without calling the
            // provider's OnEndGame.
            simpleGameRunner?.Cancel();
        }
        RunningSimpleGames.Clear();
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnLevelReady(LevelComposition arg0)
    {
        _allowSimpleGames = true;
        // Each level starts a fresh list; runners from before are no longer tracked by it.
        RunningSimpleGames = new List<SimpleGameRunner>();
    }

    private void OnOutroFinished()
    {
        _allowSimpleGames = false;
    }

    private void OnOutroStarted()
    {
        _allowSimpleGames = true;
    }

    private void OnEndOfShift()
    {
        ResetAllRunningSimpleGames();
    }

    protected virtual void OnValidate()
    {
        // Clamps each step's tolerance to 0..1 in the editor; e.g. 1.5 becomes 1, so completion
        // then needs full progress.
        foreach (var param in gesturesParameters)
        {
            param.gameTolerance = Mathf.Clamp01(param.gameTolerance);
        }
    }

    /// <summary>
    /// Time after the start, in LevelScheduler.levelTime units, within which finishing counts as a
    /// quick action.
    /// </summary>
    public int quickActionTime = 4000;

    public override int GetMaxMoodGain()
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSimpleGame;
    }

    /// <summary>
    /// Returns null while games are blocked. Otherwise it tells the provider the game starts before
    /// the runner exists, records the runner so resets can cancel it, and starts the first gesture.
    /// </summary>
    public virtual SimpleGameRunner Play(ISimpleGameDataProvider dataProvider)
    {
        if (!_allowSimpleGames)
        {
            return null;
        }
        
        GameObject go = new GameObject("SG_"+name);
        dataProvider.OnStartGame();
        var runner = go.AddComponent<SimpleGameRunner>();
        RunningSimpleGames.Add(runner);
        runner.Execute(this, dataProvider);
        return runner;
    }

    [CheatFunction(CheatCategory.InGame)]
    private static void FinishSimpleGame()
    {
        // Cheat that completes every active gesture popup at once, letting each runner move on to
        // its next step.
        foreach (var simpleGame in FindObjectsOfType<BaseGesture>())
        {
            simpleGame.CheatFinish();
        }
    }
}
