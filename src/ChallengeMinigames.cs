/*
 * Runs a challenge made of random mini-games played back to back. Each round launches one game,
 * waits for miniGameClosed, then waits betweenGamesDelay of level time. The loop checks isRunning
 * only between rounds, and once that is false it sends the finished event.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class ChallengeMinigames : ChallengeBase
{
    [SerializeField] int betweenGamesDelay = 125;
    [SerializeField] MiniGame[] gamesToLaunch;

    [SerializeField][NotNull("Missing object reference for property.")]
    SpriteRenderer challengeBackground;


    protected override void Initialize()
    {
        base.Initialize();
        // Shows the challenge background and clears the pointable list before any game starts.
        challengeBackground.enabled = true;
        PointerManager.ClearPointableList();
    }

    protected override IEnumerator Play(LevelComposition level)
    {
        var gameClosedEvent = GameEventSystem.Events.miniGameClosed;
        var waitFor = new WaitForDurationInLevel(betweenGamesDelay);
        using (var waitForEndOfGame = new WaitForEvent<MiniGameEvent, MiniGame>(gameClosedEvent, this))
        {
            // Random starting index in the range 0 to Length-1.
            int currentGameIndex = UnityEngine.Random.Range(0, gamesToLaunch.Length);
            while (isRunning)
            {
                // The step is between 1 and Length-1, so the index never moves by a whole multiple
                // of the array length. With 3 games, index 4 moves to 5 or 6.
                currentGameIndex += UnityEngine.Random.Range(1, gamesToLaunch.Length);
                gamesToLaunch.Modulo(currentGameIndex).Run(null, true);
                // The event is reset before each wait so that only the closing of the game just
                // launched ends it.
                waitForEndOfGame.ResetEvent();
                yield return waitForEndOfGame;
                waitFor.Set(betweenGamesDelay);
                yield return waitFor;
            }
        }

        SendFinishedEvent();
    }
}
