/*
 * Shift clock that fills an image and turns a pointer as level time goes from StartTime to
 * EndTime. It destroys its parent object at EndTime and fades out on the end-of-shift event.
 */
using ELRENOR;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WorkClock_UI : ELRENORMono
{
    [SerializeField]
    Image filledImage;
    [SerializeField]
    GameObject clockPointer;

    [HideInInspector]
    public int StartTime;

    [HideInInspector]
    public int EndTime;

    [SerializeField] Sprite _warnFillImage;

    void Awake()
    {
        // A missing Generator yields null, not false, so no warning is shown.
        if(Generator.Instance?.Full == false) {
            SetWarn(true);
        }

        GameEventSystem.Events.endOfShift.AddListener(OnEndOfShift, this);
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnEndOfShift()
    {
        // SetUpdate(true) lets the fade run even while the time scale is zero.
        GetComponentInParent<CanvasGroup>().DOFade(0f, 0.3f).SetUpdate(true);
    }

    void Update()
    {
        if(LevelScheduler.levelTime >= EndTime)
        {
            Destroy(this.gameObject.transform.parent.gameObject);
            return;
        }
        
        // Example: start 100, end 200 and time 150 give 0.5, so the image is half filled and the
        // pointer sits at -180 degrees; InverseLerp keeps the ratio within 0 to 1.
        float ratio = Mathf.InverseLerp(StartTime, EndTime, LevelScheduler.levelTime);

        filledImage.fillAmount = ratio;

        clockPointer.transform.eulerAngles = new Vector3(0, 0, -360 * ratio);
    }

    public void SetWarn(bool enable)
    {
        filledImage.overrideSprite = enable ? _warnFillImage : null;
    }
}
