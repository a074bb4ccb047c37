/*
 * Runs a tell-story sequence as a coroutine. It publishes the dig-find balloon flag, waits 0.1
 * seconds and raises tellStoryStarted. It then waits for the director's playable to start and end,
 * raises tellStoryFinished and clears the flag.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Cinematics;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;

[RequireComponent(typeof(TellStoryDirectorController))]
[RequireComponent(typeof(PlayableDirector))]
public class TellStoryEvent : MonoBehaviour
{
    public static bool ShowDigFindBalloons { get; private set; }
    
    [SerializeField]
    private bool _showDigFindBallons;
    
    public void Trigger()
    {
        StartCoroutine(Work());
    }

    protected virtual IEnumerator Work()
    {
        ShowDigFindBalloons = _showDigFindBallons;
        yield return new WaitForSeconds(0.1f);
        GameEventSystem.Events.tellStoryStarted.Invoke();
        var controller = GetComponent<TellStoryDirectorController>();
        var asset = controller.Director.playableAsset;
        // A zero-length asset skips waiting and finishes at once.
        if (asset.duration > 0)
        {
            var wait = new WaitForPlayableEnd(controller.Director, asset);
            // Director time stays 0 until playback begins, so the end wait only starts once the
            // timeline is running.
            while (controller.Director.time == 0)
            {
                yield return null;
            }

            yield return wait;
        }
        GameEventSystem.Events.tellStoryFinished.Invoke();
        ShowDigFindBalloons = false;
    }
    
    [Button]
    private void RebindTracks()
    {
        GetComponent<TellStoryDirectorController>().RebindTracks();
    }
}
