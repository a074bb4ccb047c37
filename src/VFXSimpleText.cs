/*
 * Text popup whose Init can schedule the disappear trigger after a delay in milliseconds, or leave
 * MakeDisappear to be called by other code.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class VFXSimpleText : VFXUI
{
    public TextMeshProUGUI messageText;
    [SerializeField] public Animator myAnimator;

    [Tooltip("in milliseconds")]
    public int delayBeforeDisappearAnimation = 250;
    public bool autoDisappear = true;

    /// <summary>
    /// Computed once and shared by every instance.
    /// </summary>
    protected static int disappearTriggerHash = Animator.StringToHash("Disappear");

    public override System.Collections.IEnumerator Init()
    {
        if (autoDisappear)
        {
            StartCoroutine(AutoDisappear());
        }
        return base.Init();
    }

    protected IEnumerator AutoDisappear()
    {
        // Scaled time: the default 250 ms waits 0.25 seconds.
        yield return new WaitForSeconds(delayBeforeDisappearAnimation / 1000f);
            MakeDisappear();
    }

    public void SetText(string text) { messageText.text = text; }

    public void MakeDisappear() { myAnimator.SetTrigger(disappearTriggerHash); }
}
