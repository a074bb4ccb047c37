/*
 * The hero restocks at a button with this work state. Its coroutine ends at once if nothing needs
 * restocking. It can first launch a mini game or simple game and wait for that game's finish
 * event. It then plays the timed animation and restocks once per animation duration until nothing
 * needs it, looping is off, or the restock can be stopped and another state is queued.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class HeroRestockState : WorkState<RestockButton>
{
    private ResultGame _simpleGameRunning;
    private bool _waitingForSimpleGame;
    protected override IEnumerator WaitForEndOfWork()
    {
        RestockButton restockButton = myParam.button;
        if (!restockButton.restock.AnyItemNeedsRestocking())
            yield break;
        // The finish listener is picked by the prefab's type: MiniGame uses miniGameFinished and
        // SimpleGame uses simpleGameFinished.
        if (restockButton.gameBeforeRestock != null && restockButton.gameBeforeRestock.gamePrefab != null)
        {
            _simpleGameRunning = restockButton.gameBeforeRestock.gamePrefab;
            _waitingForSimpleGame = true;
            if (_simpleGameRunning is MiniGame)
                GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);

            if (_simpleGameRunning is SimpleGame)
                GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished, this);
            
            new StartGameWithButton()
            {
                button = restockButton,
                gameToStart = restockButton.gameBeforeRestock
            }.Execute();

            // Polls once per frame until one of the finish handlers clears the flag.
            while (_waitingForSimpleGame)
                yield return null;
        }
        
        WaitForDurationInLevel waitForDurationInLevel = new WaitForDurationInLevel(myParam.timedAnimation.duration);
        Character character = _context.Character;
        myParam.timedAnimation.StartPlayOn(character);
        while (restockButton.restock.AnyItemNeedsRestocking())
        {
            yield return waitForDurationInLevel;
            restockButton.restock.Execute();
            // With loop true, canBeStopped true and two queued states, the loop breaks after the
            // first restock; with loop false it always breaks after one.
            if ((!restockButton.restock.loop) || 
                (restockButton.restock.canBeStopped && _context.StateQueueCount() > 1))
            {
                break;
            }
            // The same wait object is reset each round instead of a new one being allocated.
            waitForDurationInLevel.Set(myParam.timedAnimation.duration);
        }

        yield return myParam.timedAnimation.Stop(character);
    }

    private void OnMinigameFinished(MiniGame arg0)
    {
        // Only the finish of the same game reference ends the wait, and it drops every listener
        // this state registered.
        if (arg0 == _simpleGameRunning)
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }

    private void OnSimpleGameFinished(SimpleGame arg0)
    {
        if (arg0 == _simpleGameRunning)
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            _waitingForSimpleGame = false;
        }
    }
}
