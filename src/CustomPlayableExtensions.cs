using UnityEngine.Playables;

public static class CustomPlayableExtensions
{
    /// <summary>
    /// Calls SetTime a second time to make sure the playable is initialized.
    /// This is useful when starting a playable that hasn't ever started since it loaded.
    /// </summary>
    ///
    /// <param name="playable"></param>
    /// <param name="time"></param>
    public static void ResetTime(this Playable playable, float time)
    {
        // Keep both calls: one SetTime may not take effect on a playable that has never started.
        playable.SetTime(time);
        playable.SetTime(time);
    }
}
