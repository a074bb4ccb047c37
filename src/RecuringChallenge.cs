/*
 * Counts the appearances reported by the appearances object while it ticks for the level's service
 * duration. Progress is set to the share seen so far, and a finished event is sent at the end.
 * debugState shows the phase in the inspector, and Break can be run from its context menu.
 */
using System.Collections;
using UnityEngine;

public class RecuringChallenge : ChallengeBase
{
    [SerializeField]
    public MultipleAppearanceParameters appearances;

    [ContextMenuItem("Break","Break")]
    public string debugState;

    int count;

    protected override IEnumerator Play(LevelComposition level)
    {
        count = 0;

        // Removes any earlier subscription first, so one appearance counts once however often Play has run.
        appearances.show -= Occur;
        appearances.show += Occur;

        debugState = "Ticking";
        yield return appearances.Tick(level.balancing.serviceDuration);

        debugState = "Finished";
        SendFinishedEvent();
    }

    protected virtual void Occur()
    {
        count++;

        // For example, 3 appearances out of 4 sets progress to 0.75.
        SetProgress((float)count/(float)appearances.Count);
    }

    private void Break()
    {
        Debug.DebugBreak();
    }
}
