/*
 * Hint that offers the button from the last tutorialHintRequested event. A close request or a
 * skipped cinematic clears that button and asks HintManager to hide the hint. Listeners are
 * registered in a context for this object in OnEnable and removed through UnregisterFromAllEvents
 * in OnDisable.
 */
using ELRENOR;

public class TutorialHint : GameHint
{
    private int _priority = 100;
    private GameButton currentButton;

    public override int Priority => _priority;

    protected override int showHintAtLevelTime => 0;

    public override void OnEnable()
    {
        base.OnEnable();
        using (var context = GameEventSystem.Context(this))
        {
            var events = (EventHolder) context;
            events.tutorialHintRequested.AddListener(OnTutorialHintRequested);
            events.tutorialHintCloseRequest.AddListener(OnTutorialHintCloseRequest);
            events.cinematicSkipped.AddListener(OnCinematicSkipped);
        }
    }

    private void OnCinematicSkipped()
    {
        Close();
    }

    private void OnTutorialHintCloseRequest()
    {
        Close();
    }

    private void Close()
    {
        currentButton = null;
        Singleton<HintManager>.Instance.RequestHideHint(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnTutorialHintRequested(GameButton arg0)
    {
        currentButton = arg0;
    }

    /// <summary>
    /// Stays true while a button is stored, so the hint remains wanted until Close runs.
    /// </summary>
    public override bool WantToShowHint()
    {
        return currentButton != null;
    }

    public override GameButton GetGameButtonHint() => currentButton;
}
