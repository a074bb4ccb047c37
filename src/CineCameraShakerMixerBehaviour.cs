/*
 * Adds a shake component to the bound camera while a shake clip is at full weight in play mode,
 * and removes it once no clip is. Each frame scans the inputs for the highest weight and for a
 * clip at weight near 1. The component is created once and kept in cineShaker until the weight
 * drops. Cinematic skip, intro end and outro end events, as well as destruction of the playable,
 * also stop and destroy it.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


public class CineCameraShakerMixerBehaviour : PlayableBehaviour
{
    private TakeOffCineCameraShaker cineShaker;
    private Camera cameraCpt;

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        int inputCount = playable.GetInputCount();

        float maxWeight = 0f;
        CineCameraShakerBehaviour input = null;
        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            ScriptPlayable<CineCameraShakerBehaviour> inputPlayable = (ScriptPlayable<CineCameraShakerBehaviour>)playable.GetInput(i);

            // An input passing IsAlmost(1) becomes the shake source; if several do, the last one
            // wins.
            if (inputWeight.IsAlmost(1))
            {
                input = inputPlayable.GetBehaviour();
            }

            maxWeight = Mathf.Max(maxWeight, inputWeight);
        }

        // Components are only added or removed in play mode; in edit mode the scan has no effect.
        if (Application.isPlaying)
        {
            if (maxWeight.IsAlmost(1))
            {
                // Only starts a shake when none is running, so a fully weighted clip starts one
                // shake rather than one per frame.
                if (cineShaker == null && input != null)
                {
                    if (!cameraCpt)
                    {
                        // The camera is cached from the track binding once and reused on later
                        // frames.
                        cameraCpt = (playerData as Camera);
                    }

                    if (cameraCpt == null)
                    {
                        return;
                    }

                    GameObject theCameraGo = cameraCpt.gameObject;
                    if (cameraCpt.gameObject.name == "Main Camera")//problem due to timeline example replacement
                    {
                        // The shaker then goes on the camera's parent object, which must exist.
                        theCameraGo = theCameraGo.transform.parent.gameObject;
                    }
                    // Whichever type is added, it is kept through the TakeOffCineCameraShaker
                    // field.
                    cineShaker = input.shake3D ? theCameraGo.AddComponent<TakeOff3DCameraShaker>() : theCameraGo.AddComponent<TakeOffCineCameraShaker>();
                    cineShaker.StartShake(input.ShakeParameters);
                }
            }
            else if (cineShaker)
            {
                // Weight fell below full, so the running shake is stopped and its component
                // removed.
                cineShaker.Stop();
                GameObject.Destroy(cineShaker);
                cineShaker = null;
            }
        }

    }

    public override void OnGraphStop(Playable playable)
    {
    }

    public override void OnPlayableCreate(Playable playable)
    {
        base.OnPlayableCreate(playable);
        // Listeners are registered with this as owner so OnPlayableDestroy can drop them all with
        // one UnregisterFromAllEvents call.
        GameEventSystem.Events.cinematicSkipped.AddListener(StopAndDestroy, this);
		GameEventSystem.Events.introFinished.AddListener(StopAndDestroy, this);
		GameEventSystem.Events.outroFinished.AddListener(StopAndDestroy, this);
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        StopAndDestroy();
    }

    private void StopAndDestroy()
    {
        if (cineShaker)
        {
            cineShaker.Stop();
            GameObject.Destroy(cineShaker);
        }
    }
}
