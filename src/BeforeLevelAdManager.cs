/*
 * Stores the balancing for the level about to start and runs the given action immediately; neither
 * RequiresAd nor retry is read. PresentationResultDelegate moves an ad result onto the main
 * thread. A skip fires the skipped event and re-enables popup input after 0.1 s. A completed view
 * runs the stored action, then fires the watched event.
 */
using System;
using UnityEngine;

public class BeforeLevelAdManager : MiveRix.SingletonAutoInstance<BeforeLevelAdManager>
{
    public static bool RequiresAd = false;
    private System.Action _actionToExecuteAfterAd;
    private LevelBalancing _balancing;
    public LevelBalancing BalancingForAd => _balancing;

    public void ExecuteAfterAdIfRequired(LevelBalancing balancing, System.Action action, int retry = 0)
    {
        _balancing = balancing;

        action();
    }

    private void EnableUIInput()
    {
        this.DelayExec(0.1f, () => ELRENOR.PopupBaseWindow.BlockInput = false);
    }

    private void PresentationResultDelegate(ghsdk.AdPresentationState state)
    {
        UnityMainThreadDispatcher.Enqueue(() =>
        {
            switch (state)
            {
                case ghsdk.AdPresentationState.USER_SKIPPED:
                    ELRENOR.GameEventSystem.Events.OnAdSkipped.Invoke();

                    EnableUIInput();
                    break;
                case ghsdk.AdPresentationState.USER_COMPLETED_WATCHING:
                    _actionToExecuteAfterAd();
                    ELRENOR.GameEventSystem.Events.OnAdWatched.Invoke();
                    
                    break;
                default:
                    break;
            }

            // Cleared after every state, including unhandled ones.
            _actionToExecuteAfterAd = null;
        });
    }
}
