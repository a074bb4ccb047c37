/*
 * Shows a gauge whose fill scale follows one gesture's TotalProgress. InitWithParams binds the
 * gesture, shows the container only in gauge mode and resets the fill. While the component is
 * enabled it listens to gesture progress events and ignores events from other gestures.
 */
using DG.Tweening;
using UnityEngine;

public class SimpleGameGauge : MonoBehaviour
{
    [SerializeField] private Transform gaugeContainer;
    [SerializeField] private Transform gaugeFill;
    [SerializeField] private float minScale = .5f;
    [SerializeField] private float maxScale = 1;

    private BaseGesture myGesture;

    private void OnEnable()
    {
        ELRENOR.GameEventSystem.Events.onGestureProgress.AddListener(OnProgress, this);
    }

    private void OnDisable()
    {
        ELRENOR.GameEventSystem.Events.onGestureProgress.RemoveListener(OnProgress);
    }

    void OnProgress(BaseGesture gesture)
    {
        // TotalProgress 0..1 is mapped onto minScale..maxScale. With the defaults, 0.5 progress
        // gives a scale of 0.75.
        if (gesture == myGesture)
        {
            // Tweens the fill scale toward the mapped TotalProgress over 0.35 s.
            gaugeFill.DOScale(Mathf.Lerp(minScale, maxScale, gesture.TotalProgress), .35f);
            gaugeFill.localScale = Mathf.Lerp(minScale, maxScale, gesture.TotalProgress) * Vector3.one;
        }
    }

    public void InitWithParams(GestureParameters parameters,BaseGesture gesture)
    {
        myGesture = gesture;
        gaugeContainer.gameObject.SetActive(parameters.IsGauge);
        // The fill starts at minScale, which matches zero progress.
        gaugeFill.localScale = new Vector3(minScale, minScale, minScale);
    }
}
