/*
 * On enable it opens the main menu window and sends pause clicks to PauseMenu; on disable it
 * destroys that window and removes its event listeners.
 */
using ELRENOR;
using UnityEngine;

internal class MainMenuLauncher : ELRENORMono
{
    private MainMenuWindow mainMenuWindow;

    private void OnEnable()
    {
        
            mainMenuWindow = PopupManager.PopWindow<MainMenuWindow>(PopupManager.popupList.mainMenuWindow);

        using (GameEventSystem.Context(this))
        {
            var eventHolder = GameEventSystem.Events;
            eventHolder.pauseClicked.AddListener(OnPauseClicked);
        }
    }



    private void OnPauseClicked()
    {
        PauseMenu.OnPauseClicked();
    }

    private void OnDisable()
    {
        // The check skips Destroy when the window is missing or already destroyed.
        if (mainMenuWindow) Destroy(mainMenuWindow.gameObject);
        GameEventSystem.UnregisterFromAllEvents(this);
    }
}
