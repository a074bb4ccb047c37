// Tests of the cinematics on Timeline: CineDirectorController plays the CinematicsHolder's intro
// on cinematicRequested and its outro after endOfShiftContinuePressed, through the PlayableDirector and
// a Cine* track. Helpers: MetaTestBase (MetaTests.cs).
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class CinematicTests : MetaTestBase
{
    GameObject shown, hidden;

    // A level's cinematic setup: the director, the holder with an intro of 1 s whose children-activation
    // track (group "Props") hides the first child of "Props" and shows the second; no outro.
    void Cinematics()
    {
        var intro = Asset<TimelineAsset>("Intro");
        var group = intro.CreateTrack<GroupTrack>("Props");
        var track = intro.CreateTrack<CineChildrenActivationTrack>(group, "Activation");
        TimelineClip clip = track.CreateClip<CineChildrenActivationClip>();
        clip.duration = 1.0;
        ((CineChildrenActivationClip)clip.asset).template.childrenActivation = new List<bool> { false, true };

        EngineLoop.Build(() =>
        {
            Go("CineDirectorController", typeof(PlayableDirector), typeof(CineDirectorController));
            Go("CinematicsHolder").AddComponent<CinematicsHolder>().IntroAsset = intro;
            var props = Go("Props");
            shown = Go("Shown");
            shown.transform.SetParent(props.transform, false);
            hidden = Go("Hidden");
            hidden.transform.SetParent(props.transform, false);
            hidden.SetActive(false);
        });
        EngineLoop.RunFrame();
    }

    [Fact]
    public void Cinematic_IntroPlaysItsTimelineThenOutroFinishesAtOnce()
    {
        Cinematics();
        int[] introStarted = Count(GameEventSystem.Events.introStarted);
        int[] introFinished = Count(GameEventSystem.Events.introFinished);
        int[] closeLoading = Count(GameEventSystem.Events.requestCloseLoadingScreen);
        int[] outroFinished = Count(GameEventSystem.Events.outroFinished);

        float start = Time.time;
        GameEventSystem.Events.cinematicRequested.Invoke();
        Assert.Equal(1, introStarted[0]);
        Assert.Equal(1, closeLoading[0]);
        EngineLoop.RunFrames(5);
        Assert.Equal(0, introFinished[0]);
        Assert.False(shown.activeSelf);
        Assert.True(hidden.activeSelf);

        Assert.True(EngineLoop.RunUntil(() => introFinished[0] == 1, 120));
        Assert.True(Time.time - start >= 0.9f);

        GameEventSystem.Events.endOfShiftContinuePressed.Invoke();
        Assert.Equal(1, outroFinished[0]);
    }

    [Fact]
    public void Cinematic_SkipEndsIntroEarly_RequestWhilePlayingIsIgnored()
    {
        Cinematics();
        int[] introStarted = Count(GameEventSystem.Events.introStarted);
        int[] introFinished = Count(GameEventSystem.Events.introFinished);

        GameEventSystem.Events.cinematicRequested.Invoke();
        EngineLoop.RunFrames(3);
        GameEventSystem.Events.cinematicRequested.Invoke();
        Assert.Equal(1, introStarted[0]);

        GameEventSystem.Events.cinematicSkipped.Invoke();
        EngineLoop.RunFrames(2);
        Assert.Equal(1, introFinished[0]);
        Assert.False(CineDirectorController.Instance.IsPlaying);
    }

    // An intro whose Hero group has two dialog lines (0.3 s, 1.4 s) on the subtitle: the first line shows
    // once (dialogShown) and pauses the director; a skip resumes it, play reaches the second line, and a second
    // skip plays on to the end of the intro.
    [Fact]
    public void CinematicDialog_LineShowsOnce_SkipPlaysOnToNextLineAndEnd()
    {
        var intro = Asset<TimelineAsset>("Intro");
        var track = intro.CreateTrack<CinematicDialogTrack>(intro.CreateTrack<GroupTrack>("Hero"), "Dialog");
        track.CreateClip<CinematicDialogClip>().start = 0.3;
        track.CreateClip<CinematicDialogClip>().start = 1.4;
        EngineLoop.Build(() =>
        {
            Go("CineDirectorController", typeof(PlayableDirector), typeof(CineDirectorController));
            Go("CinematicsHolder").AddComponent<CinematicsHolder>().IntroAsset = intro;
            var subtitles = Go("SubtitleManager").AddComponent<SubtitleManager>();
            Set(subtitles, "subtitleWindow", Go("Window"));
            Set(subtitles, "text", Go("Text").AddComponent<TMPro.TextMeshProUGUI>());
        });
        EngineLoop.RunFrame();
        int[] shown = Count(GameEventSystem.Events.dialogShown);
        int[] introFinished = Count(GameEventSystem.Events.introFinished);

        GameEventSystem.Events.cinematicRequested.Invoke();
        Assert.True(EngineLoop.RunUntil(() => shown[0] == 1, 30));
        EngineLoop.RunFrames(30);
        Assert.Equal(0, introFinished[0]);

        GameEventSystem.Events.dialogSkipped.Invoke();
        Assert.True(EngineLoop.RunUntil(() => shown[0] == 2, 60));
        Assert.True(CineDirectorController.Instance.Director.time >= 1.4);
        GameEventSystem.Events.dialogSkipped.Invoke();
        Assert.True(EngineLoop.RunUntil(() => introFinished[0] == 1, 60));
        Assert.Equal(2, shown[0]);
    }
}
