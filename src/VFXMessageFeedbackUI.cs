/*
 * Message popup that plays its disappear animation a set time after Init. Init stamps the start
 * time and arms Update, which fires the Animator trigger once the delay has passed and then stops
 * checking.
 */
using TMPro;
using UnityEngine;

public class VFXMessageFeedbackUI : VFXUI
{
    [SerializeField] public TextMeshProUGUI messageText;
    [SerializeField] public Animator myAnimator;
    [SerializeField] public ParticleSystem particleSystem;

    [Tooltip("in milliseconds")]
    public int delayBeforeDisappearAnimation = 1000;

    int disappearTriggerHash;
    float startTime;
    bool update;

    public override System.Collections.IEnumerator Init()
    {
        startTime = Time.time;
        disappearTriggerHash = Animator.StringToHash("disappear");
        update = true;
        return base.Init();
    }

    public void PlayParticles(int particleCount)
    {
        if (!particleSystem)
        {
            return;
        }
        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();

        ParticleSystem.EmissionModule e = particleSystem.emission;
        // Emission becomes a constant particleCount per second; the module is a handle, so writing
        // to this copy changes the live system.
        e.rateOverTime = new ParticleSystem.MinMaxCurve(particleCount);
    }

    void Update()
    {
        if (!update) 
        {
            return;
        }

        // The delay is converted to seconds of scaled time, so 1000 ms waits until one second
        // after Init.
        if (Time.time - startTime < delayBeforeDisappearAnimation/1000f)
        {
            return; 
        }
        myAnimator.SetTrigger(disappearTriggerHash);
        update = false;
    }
}
