// Game-time pause shared by its callers: the first Pause stops time (Time.timeScale = 0), the Play
// matching the last Pause restores the previous scale.
using UnityEngine;

public static class TimeScale
{
    private static int pauseCount;
    private static float scaleBeforePause = 1f;

    public static void Pause()
    {
        if (pauseCount == 0)
        {
            scaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
        }
        pauseCount++;
    }

    public static void Play()
    {
        if (pauseCount == 0)
        {
            return;
        }
        pauseCount--;
        if (pauseCount == 0)
        {
            Time.timeScale = scaleBeforePause;
        }
    }
}
