/*
 * A yield instruction that assigns an asset to a director, rebinds its tracks when a
 * DirectorController is present, starts playback at construction, and keeps waiting while the
 * director's time is above zero.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

public class WaitForPlayableEnd : CustomYieldInstruction
{
    private readonly PlayableDirector playableDirector;

    public WaitForPlayableEnd(PlayableDirector director, PlayableAsset playThis)
    {
        playableDirector = director;
        playableDirector.playableAsset = playThis;
        var controller = director.GetComponent<DirectorController>();
        if (controller)
        {
            controller.RebindTracks();
        }
        playableDirector.Play();
    }

    public override bool keepWaiting => playableDirector.time > 0;
}
