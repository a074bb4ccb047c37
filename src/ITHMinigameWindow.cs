/// <summary>
/// Window contract with remaining time, total duration, preset, game ending and time removal.
/// </summary>
public interface ITHMinigameWindow
{
    float TimeLeftInSeconds
    {
        get;
    }
    float DurationInSeconds
    {
        get;
    }
    MiniGamePreset Preset
    {
        get;
    }

    void EndGame();
    void RemoveTime(int timeInMillisectonds);
}
