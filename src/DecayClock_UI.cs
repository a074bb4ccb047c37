/*
 * Shows a dial for a self-cooking item and removes the item when the dial runs out or the item is
 * used. Each frame Update reads the level clock, finds whether it is in the cooking, ready or
 * decay phase copied from parentButton, swaps the background sprite and turns the pointer. A press
 * event for the same button freezes the dial and closes it, with a success flash when
 * animateSuccess is set. Running past the last phase closes it without the flash.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class DecayClock_UI : ELRENORMono
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite normalBGSprite;
    [SerializeField] private Sprite readyBGSprite;

    [SerializeField] private GameObject clockPointer;

    /// <summary>
    /// -1 marks the times as not yet copied from parentButton. Update keeps calling InitTimes while
    /// StartTime is still -1, so parentButton must be set before the first frame.
    /// </summary>
    [HideInInspector] private int StartTime = -1;
    /// <summary>
    /// Milliseconds of success flashing. A value of 0 or less skips the flash and goes straight to
    /// the pop and shrink.
    /// </summary>
    [SerializeField] private int PauseDuration = 1000;
    [HideInInspector] private int CookingDuration;
    [HideInInspector] private int ReadyDuration;
    [HideInInspector] private int DecayDuration;
    [SerializeField] public bool animateSuccess = true;

    private bool isPaused = false;
    [HideInInspector] public SelfCookingItemButton parentButton;
    private bool isClosing;

    private void OnEnable()
    {
        GameEventSystem.Events.selfCookingItemButtonPressed.AddListener(OnSelfCookingButtonPressed,this);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnSelfCookingButtonPressed(SelfCookingItemButton arg0)
    {
        // Events for other buttons are ignored. Setting isPaused stops Update, so the time-out
        // branch cannot start a second close while this one runs.
        if (parentButton == arg0)
        {
            isPaused = true;
            if(animateSuccess)
                StartCoroutine(ScaleDownAndClose(true)); 
            else
                DestroyWithParent();
        }
    }

    protected virtual IEnumerator ScaleDownAndClose(bool success)
    {
        // Update checks this flag so it does not start the coroutine again on each frame.
        isClosing = true;
        if (PauseDuration > 0)
        {
            if (success)
            {
                // Makes three normal/ready swaps, each half lasting PauseDuration / 6 in integer
                // milliseconds. With 1000 that is 166 ms per half, about 996 ms in all.
                for (int i = 0; i < 3; i++)
                {
                    backgroundImage.sprite = normalBGSprite;
                    yield return new WaitForMilliseconds(PauseDuration / 6);
                    backgroundImage.sprite = readyBGSprite;
                    yield return new WaitForMilliseconds(PauseDuration / 6);
                }
            }
        }
        // Grows to 1.4 over 0.1 s, then shrinks to zero over 0.5 s. The waits match the tween
        // lengths, so destruction comes after the shrink.
        transform.DOScale(1.4f, 0.1f);
        yield return new WaitForSeconds(0.1f);
        transform.DOScale(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        DestroyWithParent();
    }

    private int TotalDuration()
    {
        return CookingDuration + ReadyDuration + DecayDuration;
    }

    private void InitTimes()
    {
        StartTime = parentButton.selfCookingStartTimeInLevel;
        CookingDuration = parentButton.selfCookingDuration;
        ReadyDuration = parentButton.readyDuration;
        DecayDuration = parentButton.decayDuration;
    }

    private void Update()
    {
        if (StartTime == -1)
        {
            InitTimes();
        }

        if (isPaused)
            return;
        
        if (LevelScheduler.levelTime >= StartTime + TotalDuration())
        {
            if(!isClosing) StartCoroutine(ScaleDownAndClose(false));
            return;
        }
        
        float normalizedProgress = 0;
        // Each phase fills one third of the dial, whatever its length. Example: with StartTime 0,
        // cooking 3000, ready 1000, decay 2000 and level time 3500, the time falls in the ready
        // phase. InverseLerp gives 0.5, progress is 0.333 + 0.167 = 0.5, and the pointer turns
        // -180 degrees.
        if (LevelScheduler.levelTime < StartTime + CookingDuration)
        {
            normalizedProgress = Mathf.InverseLerp(StartTime, StartTime + CookingDuration, LevelScheduler.levelTime) *
                                 0.333333333333f;
            backgroundImage.sprite = normalBGSprite;
        }
        else if (LevelScheduler.levelTime < StartTime + CookingDuration + ReadyDuration)
        {
            normalizedProgress = 0.333333333333f + Mathf.InverseLerp(StartTime + CookingDuration,
                                                     StartTime + CookingDuration + ReadyDuration,
                                                     LevelScheduler.levelTime) *
                                                 0.333333333333f;
            backgroundImage.sprite = readyBGSprite;
        }
        else if (LevelScheduler.levelTime < StartTime + TotalDuration())
        {
            normalizedProgress = 0.6666666666f + Mathf.InverseLerp(StartTime + CookingDuration + ReadyDuration,
                                                     StartTime + TotalDuration(),
                                                     LevelScheduler.levelTime) *
                                                 0.333333333333f;
            backgroundImage.sprite = normalBGSprite;
        }
        
        clockPointer.transform.eulerAngles = new Vector3(0,0,-360 * Mathf.Clamp01(normalizedProgress));
    }

    private void DestroyWithParent()
    {
        // Destroying the parent object also removes this clock, which is its child. The clock
        // therefore needs a parent.
        Destroy(base.gameObject.transform.parent.gameObject);
    }
}
