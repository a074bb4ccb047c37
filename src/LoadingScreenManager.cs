/*
 * Forwards loading-screen requests to PopupManager: open, open immediately (passes true) and
 * close. Opening also clears the main camera's CameraGroup mask color half a second later. Two
 * animator state behaviours raise events when the open and close states are exited.
 */
using UnityEngine;
using ELRENOR;
using MiveRix;

public class LoadingCloseState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Leaving the close state calls ToggleLoadingThingy(true) and then raises
        // loadingScreenClosed.
        PopupManager.ToggleLoadingThingy(true);
        GameEventSystem.Events.loadingScreenClosed.Invoke();
    }
}
public class LoadingOpenState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameEventSystem.Events.loadingScreenOpened.Invoke();
    }
}
public class LoadingScreenManager : ELRENORMono
{
    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.requestOpenLoadingScreen.AddListener(ShowLoadingScreen);
            events.requestOpenLoadingScreenImmediate.AddListener(ShowLoadingScreenImmediate);
            events.requestCloseLoadingScreen.AddListener(HideLoadingScreen);
        }
    }

    /// <summary>
    /// Pairs with the registration in OnEnable so enabling again does not add the listeners twice.
    /// </summary>
    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void HideLoadingScreen()
    {
        PopupManager.HideLoadingScreen();
    }

    private void ShowLoadingScreen()
    {
        // The ?. skips the call when the main camera has no CameraGroup; Camera.main itself must
        // exist by then.
        this.DelayExec(0.5f, () => Camera.main.GetComponent<CameraGroup>()?.SetMaskColor(Color.clear));
        PopupManager.ShowLoadingScreen();
    }

    private void ShowLoadingScreenImmediate()
    {
        this.DelayExec(0.5f, () => Camera.main.GetComponent<CameraGroup>()?.SetMaskColor(Color.clear));
        PopupManager.ShowLoadingScreen(true);
    }
}
