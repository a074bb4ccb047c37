using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Shakes its camera on cameraShake and stops on cameraStopShake; the shake offset is currentShake,
/// applied to the local position here (subclasses may apply it otherwise).
/// </summary>
public abstract class CameraShaker : ELRENORMono
{
    [SerializeField] protected ShakeParameters defaultShake;

    protected Vector3 currentShake { get; set; }

    private Coroutine shakeRoutine;
    private Vector3 appliedOffset;

    protected virtual void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            InitEvents(GameEventSystem.Events);
        }
    }

    protected virtual void OnDisable()
    {
        // Listeners go first, then StopShake puts the camera back where it was before the shake.
        GameEventSystem.UnregisterFromAllEvents(this);
        StopShake();
    }

    protected virtual void InitEvents(EventHolder events)
    {
        events.cameraShake.AddListener(Shake);
        events.cameraStopShake.AddListener(StopShake);
    }

    protected void Shake(ShakeParameters parameters)
    {
        if (!parameters)
        {
            parameters = defaultShake;
        }
        // A shake needs an active, enabled component to run its coroutine; otherwise it is
        // skipped.
        if (!parameters || !isActiveAndEnabled)
        {
            return;
        }
        // A new shake replaces the running one rather than adding to it.
        if (shakeRoutine != null)
        {
            StopCoroutine(shakeRoutine);
        }
        shakeRoutine = StartCoroutine(ShakeCoroutine(parameters));
    }

    protected void StopShake()
    {
        if (shakeRoutine != null)
        {
            StopCoroutine(shakeRoutine);
            shakeRoutine = null;
        }
        currentShake = Vector3.zero;
        // Removing the offset last applied returns the camera to its unshaken position.
        transform.localPosition -= appliedOffset;
        appliedOffset = Vector3.zero;
    }

    protected virtual IEnumerator WaitForDelay(int timeInMili)
    {
        return new WaitForMilliseconds(timeInMili);
    }

    protected IEnumerator ShakeCoroutine(ShakeParameters parameters)
    {
        if (parameters.delay > 0)
        {
            yield return WaitForDelay(parameters.delay);
        }

        // Delay and duration are in milliseconds, e.g. 500 gives 0.5 seconds.
        float duration = parameters.duration / 1000f;
        float elapsed = 0f;
        // Frequency is offset changes per second: 20 gives a new offset every 0.05 s; 0 gives one
        // every frame.
        float step = parameters.frequency > 0f ? 1f / parameters.frequency : 0f;
        float nextChange = 0f;
        Vector3 offset = Vector3.zero;
        while (elapsed < duration)
        {
            if (elapsed >= nextChange)
            {
                // The attenuation curve is sampled over 0..1 of the duration; without one the full
                // amplitude is used.
                float fade = parameters.attenuation != null && parameters.attenuation.length > 0 ? parameters.attenuation.Evaluate(elapsed / duration) : 1f;
                offset = new Vector3(
                    Random.Range(-1f, 1f) * parameters.amplitude.x,
                    Random.Range(-1f, 1f) * parameters.amplitude.y,
                    Random.Range(-1f, 1f) * parameters.amplitude.z) * fade;
                nextChange += step;
            }
            currentShake = offset;
            yield return null;
            elapsed += Time.deltaTime;
        }
        currentShake = Vector3.zero;
        shakeRoutine = null;
    }

    private void LateUpdate()
    {
        // Only the change since the last frame is applied, so other moves of the camera are kept;
        // offsets 0.1 then 0.3 on x move it by 0.2.
        transform.localPosition += currentShake - appliedOffset;
        appliedOffset = currentShake;
    }
}
