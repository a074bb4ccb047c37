/*
 * On Escape release, walks the popup stack from the top, skipping blockers. The first other window
 * closes if it allows the back button; otherwise, or when no such window exists, the back-button
 * event is raised.
 */
using ELRENOR;
using UI;
using UnityEngine;

public class EscapeInputCheck : Singleton<EscapeInputCheck>
{
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            var count = PopupManager.stack.Count;
            while ((count = count - 1) >= 0)
            {
                var window = PopupManager.stack[count];
                if (window is UI_Blocker)
                    continue;

                if (!window.CloseOnBackButton())
                    break;

                window.Close();
                return;
            }
            GameEventSystem.Events.OnBackButtonPressed.Invoke();
        }
    }
}
