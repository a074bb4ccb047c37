/*
 * Animates a pooled UI heart. While spawned, Update grows the image along a scale curve over the
 * pooled lifetime and squeezes its width with a looping spin curve, so the heart appears to turn.
 * SetForGoldenHeart or SetForNormalHeart swap the sprite and the trail material on both the
 * particle renderer and the UI particle system. SetTrailVisibility plays or stops the trail on its
 * own, and OnDespawn hides the image and halts the trail.
 */
using UnityEngine.UI.Extensions;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class SpinningHeart_UI : AutoDespawnPoolableMono
{
    public AnimationCurve spinCurve;
    public AnimationCurve scaleCurve;
    public float rotateDuration = 0.3f;

    [SerializeField]
    Sprite goldenImage;
    [SerializeField]
    Sprite normalImage;

    [SerializeField]
    Material goldenParticleMaterial;
    [SerializeField]
    Material normalParticleMaterial;

    [SerializeField]
    UIParticleSystem uiParticleSystem;

    /// <summary>
    /// Gates Update; only OnSpawn sets it and only OnDespawn clears it.
    /// </summary>
    bool isActive;
    
    float rotateFactor;
    float timeElapsed;

    ParticleSystem _particles;
    ParticleSystemRenderer _renderer;
    Image _image;
    Transform _imageTransform;
    
    public ParticleSystem Particles => _particles ?? (_particles = GetComponentInChildren<ParticleSystem>());
    public ParticleSystemRenderer Renderer => _renderer ?? (_renderer = GetComponentInChildren<ParticleSystemRenderer>());
    public Image Image => _image ?? (_image = GetComponentInChildren<Image>());

    public Transform ImageTransform => _imageTransform ?? (_imageTransform = Image.gameObject.GetComponent<Transform>());

    void Start()
    {
        Image.enabled = false;
        Particles.Stop();
    }

    public void SetForGoldenHeart()
    {
        Image.sprite = goldenImage;
        Renderer.material = goldenParticleMaterial;
        uiParticleSystem.material = goldenParticleMaterial;
    }
    
    public void SetForNormalHeart()
    {
        Image.sprite = normalImage;
        Renderer.material = normalParticleMaterial;
        uiParticleSystem.material = normalParticleMaterial;
    }

    void Update()
    {
        if (!isActive)
            return;
        
        timeElapsed += Time.deltaTime;
        rotateFactor += Time.deltaTime;
        
        // Resets to zero rather than subtracting, so any overshoot is dropped; with rotateDuration
        // 0.3 the spin curve restarts roughly every 0.3 s.
        if (rotateFactor > rotateDuration)
            rotateFactor = 0;

        // timeToLive is divided by 1000 to compare with elapsed seconds; for 2000 with 0.5 s
        // elapsed, the curve is read at 0.25.
        float scaleFactor = scaleCurve.Evaluate(timeElapsed / (timeToLive / 1000f));
        float spinFactor = spinCurve.Evaluate(rotateFactor / rotateDuration);
        
        // Only x carries the spin factor, so a spin value of zero flattens the heart edge-on,
        // while y follows scale alone.
        ImageTransform.localScale = new Vector3(spinFactor * scaleFactor, scaleFactor, 1);
    }

    public override void OnSpawn()
    {
        timeElapsed = 0;
        rotateFactor = 0;
        
        Image.enabled = true;
        isActive = true;
    }

    public override void OnDespawn()
    {
        isActive = false;
        Image.enabled = false;
        Particles.Stop();
    }

    public void SetTrailVisibility(bool visible)
    {
        if (visible)
            Particles.Play();
        else
            Particles.Stop();
    }
}
