using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// Plays the level's intro and outro timelines from the CinematicsHolder on its PlayableDirector.
/// On cinematicRequested it closes the loading screen and plays the intro between introStarted and
/// introFinished; on endOfShiftContinuePressed it plays the outro between outroStarted and
/// outroFinished (both raised at once when there is no outro). A cinematicSkipped ends the running
/// cinematic at once.
/// </summary>
public class CineDirectorController : DirectorController
{
    public enum eCinematicToPlay
    {
        none = 0,
        intro = 1,
        outro = 2
    }

    private static CineDirectorController _instance;

    public eCinematicToPlay cinematicToPlay = eCinematicToPlay.none;

    private LevelComposition _currentLevel;
    private Coroutine _playing;
    private bool _skipped;

    public static CineDirectorController Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<CineDirectorController>();
            }
            return _instance;
        }
    }

    // Number of cinematics started since the level was loaded.
    public int StoryStep { get; private set; }

    public bool IsPlaying => _playing != null;

    public static eCinematicToPlay GetCinematicToPlayAtStart()
    {
        return LevelScheduler.LDSkipIntro() ? eCinematicToPlay.none : eCinematicToPlay.intro;
    }

    public CinematicComposition CurrentCinematicComposition()
    {
        if (_currentLevel == null)
        {
            return null;
        }
        switch (cinematicToPlay)
        {
            case eCinematicToPlay.intro:
                return _currentLevel.intro;
            case eCinematicToPlay.outro:
                return _currentLevel.outro;
            default:
                return null;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.levelLoaded.AddListener(OnLevelLoaded);
            events.cinematicRequested.AddListener(OnCinematicRequested);
            events.endOfShiftContinuePressed.AddListener(OnEndOfShiftContinuePressed);
            events.cinematicSkipped.AddListener(OnCinematicSkipped);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void OnLevelLoaded(LevelComposition level)
    {
        _currentLevel = level;
        StoryStep = 0;
    }

    private void OnCinematicRequested()
    {
        if (_playing != null)
        {
            return;
        }
        GameEventSystem.Events.requestCloseLoadingScreen.Invoke();
        Play(eCinematicToPlay.intro);
    }

    private void OnEndOfShiftContinuePressed()
    {
        if (_playing != null)
        {
            return;
        }
        Play(eCinematicToPlay.outro);
    }

    private void OnCinematicSkipped()
    {
        _skipped = true;
    }

    private void Play(eCinematicToPlay which)
    {
        cinematicToPlay = which;
        StoryStep++;
        CinematicsHolder holder = FindObjectOfType<CinematicsHolder>();
        TimelineAsset asset = holder ? holder.GetTimelineAssetFor(which) : null;

        Started(which);
        if (asset == null || asset.duration <= 0)
        {
            Finished(which);
            return;
        }
        _playing = StartCoroutine(PlayTimeline(which, asset));
    }

    private IEnumerator PlayTimeline(eCinematicToPlay which, TimelineAsset asset)
    {
        _skipped = false;
        Director.Stop();
        Director.playableAsset = asset;
        RebindTracks();
        Director.time = 0;
        Director.Play();
        CinematicCommentsManager.Play(Director);

        // Time reads 0 until the director has advanced; afterwards it ends on a skip, on reaching
        // the duration, or when time falls back to 0 once the director stopped.
        while (!_skipped && Director.time < 0.001)
        {
            yield return null;
        }
        while (!_skipped && Director.time < Director.duration && Director.time > 0)
        {
            CinematicCommentsManager.Tick(Director);
            yield return null;
        }

        CinematicCommentsManager.Stop();
        Director.Stop();
        _playing = null;
        Finished(which);
    }

    private static void Started(eCinematicToPlay which)
    {
        if (which == eCinematicToPlay.intro)
        {
            GameEventSystem.Events.introStarted.Invoke();
        }
        else
        {
            GameEventSystem.Events.outroStarted.Invoke();
        }
    }

    private static void Finished(eCinematicToPlay which)
    {
        if (which == eCinematicToPlay.intro)
        {
            GameEventSystem.Events.introFinished.Invoke();
        }
        else
        {
            GameEventSystem.Events.outroFinished.Invoke();
        }
    }
}
