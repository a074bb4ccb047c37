/*
 * Fades a canvas group out when a story starts and back in when it finishes, relative to the alpha
 * it had at Awake.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class TellStoryUIFader : ELRENORMono
{
    /// <summary>
    /// In milliseconds; 500 gives a half-second fade.
    /// </summary>
    [SerializeField] int fadeDuration = 500;
    [SerializeField] bool debug;

    CanvasGroup canvasGroup;
    float originalAlpha;

    protected void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        originalAlpha = canvasGroup.alpha;
    }

    private void OnEnable()
    {
        using (var context = GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.tellStoryStarted.AddListener(OnTellStoryStarted);
            events.tellStoryFinished.AddListener(OnTellStoryFinished);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnTellStoryFinished()
    {
        // Stopping running coroutines lets the newest fade replace one still in progress.
        StopAllCoroutines();
        StartCoroutine(Fade(0, 1));
    }

    private void OnTellStoryStarted()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(1, 0));
    }

    IEnumerator Fade(float startAlpha, float endAlpha)
    {
        // Real time is used, so the fade is independent of Unity's time scale.
        float timeStart = Time.realtimeSinceStartup;
        float endTime = timeStart + fadeDuration / 1000f;

        // Example: with an original alpha of 0.8, fading out goes from 0.8 to 0.
        startAlpha = startAlpha * originalAlpha;
        endAlpha = endAlpha * originalAlpha;

        while (Time.realtimeSinceStartup < endTime)
        {
            float lerp = Mathf.InverseLerp(timeStart, endTime, Time.realtimeSinceStartup);
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, lerp);
            if (debug)
            {
                Debug.Log($"{"Fade ".InColor(Color.magenta)}{name} {canvasGroup.alpha}");
            }
            yield return null;
        }
        // Sets the exact end value, including when the duration is zero and the loop never runs.
        canvasGroup.alpha = endAlpha;
    }
}
