/*
 * Public entry points that forward start and stop requests to the base shake methods.
 */
using UnityEngine;
using ELRENOR;
using static ELRENOR.GameEventSystem;

public class TakeOffCineCameraShaker : CameraShaker
{
    public virtual void StartShake(ShakeParameters shakeParameters)
    {
        Shake(shakeParameters);
    }

    public void Stop()
    {
        StopShake();
    }
}
