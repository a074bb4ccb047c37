/*
 * Keeps one global pause flag; assigning a different value pauses or resumes the time scale and
 * then raises the pause-changed event, while reassigning the current value does nothing.
 */
using ELRENOR;
using UnityEngine.Events;

public static class PauseManager
{
    static bool paused;
    public static bool IsPaused
    {
        get => paused;
        set
        {
            if (paused == value)
            {
                return;
            }
            paused = value;
            if(paused)
            {
                TimeScale.Pause();
            }
            else
            {
                TimeScale.Play();
            }
            GameEventSystem.Events.pauseChanged.Invoke(paused);
        }
    }
}
