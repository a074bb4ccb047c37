using ELRENOR;

/// <summary>
/// Advances the base event list once per shift start, whatever level composition begins.
/// </summary>
public class ReactOnStartOfShift : ReactOnEventBase
{
    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.startOfShift.AddListener(
                OnStartOfShift
                );
        }
    }

    private void OnStartOfShift(LevelComposition arg0)
    {
        ExecuteNextEvent();
    }
}
