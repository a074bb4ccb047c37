/*
 * Hero work state for a product button. If the button has a game to play before loot, the state
 * starts that game and suspends the coroutine until the matching finish event arrives. It then
 * announces the work clock and plays the button's timed animation. The finish listener is chosen
 * by whether the game is a MiniGame or a SimpleGame, and the handler removes all of this state's
 * listeners once its game ends.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class HeroProductButtonState : WorkState<ProductButton> {
    ResultGame _simpleGameRunning;
    /// <summary>
    /// WaitForEndOfWork polls this flag; only a finish handler for the running game clears it.
    /// </summary>
    bool _waitingForSimpleGame;

    protected override IEnumerator WaitForEndOfWork() {
        var b = myParam.button;
        if (b.gameBeforeLoot != null && b.gameBeforeLoot.gamePrefab != null) {
            _simpleGameRunning = b.gameBeforeLoot.gamePrefab;
            _waitingForSimpleGame = true;
            // Listeners are added before Execute, so a finish event raised at any point after the
            // game starts is caught.
            if (_simpleGameRunning is MiniGame) {
                GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, context: this);
            }

            if (_simpleGameRunning is SimpleGame) {
                GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished, context: this);    
            }
            new StartGameWithButton {
                button = b,
                gameToStart = b.gameBeforeLoot,
            }.Execute();
            // Yields one frame at a time until a finish handler clears the flag.
            while (_waitingForSimpleGame) {
                yield return null;
            }
        }

        GameEventSystem.Events.heroNeedsWorkClock.Invoke(myParam.timedAnimation);
        yield return myParam.timedAnimation.PlayOn(_context.Character);
    }

    void OnMinigameFinished(MiniGame arg0) {
        // Compares against the prefab reference stored above, so finish events from other games
        // are ignored.
        if (arg0 == _simpleGameRunning) {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }

    void OnSimpleGameFinished(SimpleGame arg0) {
        if (arg0 == _simpleGameRunning) {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }
}

public class HeroProductButtonParam : WorkStateParam<ProductButton> {
    public HeroProductButtonParam(ProductButton gButton) : base(gButton) {
        stateType = typeof(HeroProductButtonState);
    }
}
