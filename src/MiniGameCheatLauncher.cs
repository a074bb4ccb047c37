/*
 * Keeps relaunching the minigame cheat: once on enable, then again each time any minigame
 * finishes.
 */
using UnityEngine;
using ELRENOR;

public class MiniGameCheatLauncher : ELRENORMono
{
    void OnEnable()
    {
        // Registers the listener with this object as its event context.
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished);    
        }
        

        CheatManager.Instance.StartCheat("CheatLaunchMinigame");
    }

    void OnMinigameFinished(MiniGame arg0)
    {
        CheatManager.Instance.StartCheat("CheatLaunchMinigame");
    }
}
