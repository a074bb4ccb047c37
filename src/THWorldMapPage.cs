/*
 * Caches its CanvasGroup and RectTransform in Awake. FadeOut and FadeIn are coroutines that each
 * wait the given duration in unscaled real time.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup), typeof(RectTransform))]
public class THWorldMapPage : MonoBehaviour {
    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;

    void Awake() {
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform = GetComponent<RectTransform>();
    }

    public IEnumerator FadeOut(float duration) {
        yield return new WaitForSecondsRealtime(duration);
    }

    public IEnumerator FadeIn(float duration) {
        yield return new WaitForSecondsRealtime(duration);
    }

    public void FadeOutInstant() {
    }
}
