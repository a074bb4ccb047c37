/*
 * Steps through a SimpleGame's gestures one popup at a time. Execute records the quick-action
 * deadline and opens the first step, and each gesture's completion event calls NextGesture, which
 * unsubscribes from the finished gesture and opens the next one. After the last step, EndGame
 * reports to the provider, removes the runner from the game's running list and plays the
 * completion sound. Cancel instead closes the current popup and destroys the runner.
 */
using ELRENOR;
using UnityEngine;

public class SimpleGameRunner : ELRENORMono
{
    private SimpleGame simpleGame;
    private int current;
    private int quickActionDeadLine;
    private BaseGesture currentGesture;

    public ISimpleGameDataProvider dataProvider { get; private set; }

    public void Execute (SimpleGame game, ISimpleGameDataProvider provider)
    {
        dataProvider = provider;
        simpleGame = game;
        // E.g. a start at level time 10000 with quickActionTime 4000 gives a deadline of 14000.
        quickActionDeadLine = LevelScheduler.levelTime + game.quickActionTime;
        
        current = 0;
        GameEventSystem.Events.simpleGameStarted.Invoke(simpleGame);
        var snd = ScriptableObjectSingleton<GameParameters>.Instance;
        SFXSingletonPlayer.StaticPlay(snd.simpleGamePopsSFX, snd.miniGameAMG);
        NextGesture();
    }
    
    private void NextGesture()
    {
        if (currentGesture)
        {
            // Unsubscribing keeps a finished popup from calling NextGesture again.
            currentGesture.onGestureComplete -= NextGesture;
        }
        
        if (current >= simpleGame.gesturesParameters.Length)
        {
            EndGame();
            return;
        }
        var gestureParameters = simpleGame.gesturesParameters[current];
        var prefabForGesture = dataProvider.GetPrefab(gestureParameters.gestureType);
        // The provider positions the popup before InitWithParams, using the index before current
        // advances.
        currentGesture = PopupManager.PopWindow<BaseGesture>(prefabForGesture);
        dataProvider.OnNewGesture(current, currentGesture);
        currentGesture.InitWithParams(gestureParameters, simpleGame);
        current++;
        // Subscribed last, after current has moved on, so the callback opens the following step.
        currentGesture.onGestureComplete += NextGesture;
    }
    
    private void EndGame()
    {
        dataProvider.OnEndGame(quickActionDeadLine);
        // Leaves the game's running list so later resets don't cancel a finished runner.
        simpleGame.RunningSimpleGames.Remove(this);
        GameEventSystem.Events.simpleGameFinished.Invoke(simpleGame);

        var snd = ScriptableObjectSingleton<GameParameters>.Instance;
        SFXSingletonPlayer.StaticPlay(snd.simpleGameCompletedSFX, snd.miniGameAMG);
    }

    public void Cancel()
    {
        if (currentGesture)
        {
            currentGesture.Close();
            currentGesture = null;
        }
        Destroy(gameObject);
    }
}
