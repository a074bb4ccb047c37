using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Drives the instanced sprite material of one renderer through a MaterialPropertyBlock: emission
/// (hover fade, highlight blink, blinks), error tint blink, default tint, visibility and the sprite
/// texture.
/// </summary>
public class SimpleInstancedMaterialControl : ELRENORMono
{
    protected static readonly int EmissionID = Shader.PropertyToID("_Emission");
    protected static readonly int TintID = Shader.PropertyToID("_Color");
    protected static readonly int MainTexID = Shader.PropertyToID("_MainTex");

    [SerializeField] protected Renderer targetRenderer;
    [SerializeField] protected Color defaultTint = Color.white;

    /// <summary>
    /// Created on the first Apply and reused after that, so values set earlier stay in it.
    /// </summary>
    private MaterialPropertyBlock block;
    private Coroutine emissionRoutine;
    private Coroutine highlightRoutine;
    private Coroutine errorRoutine;
    /// <summary>
    /// Emission level that blinks and stopped highlight blinks return to; only the hover fades set
    /// it.
    /// </summary>
    private float hoverEmission;

    public float CurrentEmission { get; private set; }
    private Color? tint;
    /// <summary>
    /// While tint is null, CurrentTint follows defaultTint.
    /// </summary>
    public Color CurrentTint { get => tint ?? defaultTint; private set => tint = value; }

    protected Renderer TargetRenderer
    {
        get
        {
            // Unity's null check also catches a destroyed renderer, which is looked up again.
            if (!targetRenderer)
            {
                targetRenderer = GetComponent<Renderer>();
            }
            return targetRenderer;
        }
    }

    public virtual void CheckForMaterialsToControl()
    {
        // Always fetches the renderer again, unlike TargetRenderer, which only fetches when none
        // is set.
        targetRenderer = GetComponent<Renderer>();
        Apply();
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        return TargetRenderer as SpriteRenderer;
    }

    public Sprite GetSprite()
    {
        SpriteRenderer spriteRenderer = GetSpriteRenderer();
        return spriteRenderer ? spriteRenderer.sprite : null;
    }

    public void UpdateSprite()
    {
        Apply();
    }

    public void FadeInEmission()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        FadeInEmission(gp.materialHighlightEmission, gp.materialHighlightFadeSpeed);
    }

    public void FadeOutEmission()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        FadeOutEmission(gp.materialHighlightEmission, gp.materialHighlightFadeSpeed);
    }

    /// <summary>
    /// fadeDuration is in milliseconds.
    /// </summary>
    public virtual void FadeInEmission(float emissionValue, int fadeDuration)
    {
        hoverEmission = emissionValue;
        StartEmissionFade(emissionValue, fadeDuration);
    }

    public virtual void FadeOutEmission(float emissionValue, int fadeDuration)
    {
        // Fades to zero and clears the hover level, so later blinks also end at zero.
        hoverEmission = 0f;
        StartEmissionFade(0f, fadeDuration);
    }

    public virtual void HighlightBlink()
    {
        // Only one highlight blink runs at a time, and none starts while the object is inactive,
        // since coroutines cannot run there.
        if (highlightRoutine != null || !isActiveAndEnabled)
        {
            return;
        }
        highlightRoutine = StartCoroutine(HighlightBlinkRoutine());
    }

    public virtual void StopHighlightBlink()
    {
        if (highlightRoutine != null)
        {
            StopCoroutine(highlightRoutine);
            highlightRoutine = null;
        }
        // Returns to the hover level, not to zero.
        SetEmission(hoverEmission);
    }

    public void StopHighlight()
    {
        StopHighlightBlink();
        if (emissionRoutine != null)
        {
            StopCoroutine(emissionRoutine);
            emissionRoutine = null;
        }
        hoverEmission = 0f;
        SetEmission(0f);
    }

    public virtual void BlinkEmission(float emission, int numberOfBlinks, int blinkDuration)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // A blink replaces a running fade or blink.
        StopEmissionRoutine();
        emissionRoutine = StartCoroutine(BlinkRoutine(emission, numberOfBlinks, blinkDuration));
    }

    public virtual void ErrorBlink()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        if (errorRoutine != null)
        {
            // A new error blink restarts from the first blink.
            StopCoroutine(errorRoutine);
        }
        errorRoutine = StartCoroutine(ErrorBlinkRoutine());
    }

    public virtual void SetDefaultTintAndApply(Color color)
    {
        defaultTint = color;
        CurrentTint = color;
        Apply();
    }

    public virtual void SetObjectVisibility(bool show)
    {
        if (TargetRenderer)
        {
            TargetRenderer.enabled = show;
        }
    }

    public virtual void ShowObject()
    {
        SetObjectVisibility(true);
    }

    private void StartEmissionFade(float target, int fadeDuration)
    {
        StopEmissionRoutine();
        // A zero or negative duration, or an inactive object, sets the value at once.
        if (fadeDuration <= 0 || !isActiveAndEnabled)
        {
            SetEmission(target);
            return;
        }
        // Starts from the current emission, so a reversed fade carries on from where the last one
        // stopped.
        emissionRoutine = StartCoroutine(FadeRoutine(CurrentEmission, target, fadeDuration));
    }

    private void StopEmissionRoutine()
    {
        if (emissionRoutine != null)
        {
            StopCoroutine(emissionRoutine);
            emissionRoutine = null;
        }
    }

    private IEnumerator FadeRoutine(float from, float to, int duration)
    {
        yield return FadeSteps(from, to, duration);
        emissionRoutine = null;
    }

    // One blink goes up to the emission and back down within blinkDuration milliseconds.
    private IEnumerator BlinkRoutine(float emission, int numberOfBlinks, int blinkDuration)
    {
        // Each blink is split into an up half and a down half, e.g. 500 ms gives 250 ms each, and
        // an odd 501 also gives 250.
        int half = Mathf.Max(1, blinkDuration / 2);
        for (int i = 0; i < numberOfBlinks; i++)
        {
            yield return FadeSteps(0f, emission, half);
            yield return FadeSteps(emission, 0f, half);
        }
        SetEmission(hoverEmission);
        emissionRoutine = null;
    }

    private IEnumerator HighlightBlinkRoutine()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        int half = Mathf.Max(1, gp.materialHighlightOneBlinkDuration / 2);
        // Runs until StopHighlightBlink or StopHighlight stops it; it never clears
        // highlightRoutine itself.
        while (true)
        {
            yield return FadeSteps(0f, gp.materialHighlightEmission, half);
            yield return FadeSteps(gp.materialHighlightEmission, 0f, half);
        }
    }

    private IEnumerator ErrorBlinkRoutine()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        int half = Mathf.Max(1, gp.materialErrorOneBlinkDuration / 2);
        for (int i = 0; i < gp.materialErrorNumberOfBlinks; i++)
        {
            SetTint(gp.materialErrorBlinkColor);
            // Durations are in milliseconds, while WaitForSeconds takes seconds.
            yield return new WaitForSeconds(half / 1000f);
            SetTint(defaultTint);
            yield return new WaitForSeconds(half / 1000f);
        }
        SetTint(defaultTint);
        errorRoutine = null;
    }

    /// <summary>
    /// duration is in milliseconds. The first frame shows from, and the end value is always set
    /// exactly, even when the last frame overshoots.
    /// </summary>
    private IEnumerator FadeSteps(float from, float to, int duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            SetEmission(Mathf.Lerp(from, to, elapsed / duration));
            yield return null;
            elapsed += Time.deltaTime * 1000f;
        }
        SetEmission(to);
    }

    private void SetEmission(float value)
    {
        CurrentEmission = value;
        Apply();
    }

    private void SetTint(Color color)
    {
        CurrentTint = color;
        Apply();
    }

    protected void Apply()
    {
        Renderer r = TargetRenderer;
        if (!r)
        {
            return;
        }
        if (block == null)
        {
            block = new MaterialPropertyBlock();
        }
        // Emission goes out as a grey level with alpha 1.
        block.SetVector(EmissionID, new Vector4(CurrentEmission, CurrentEmission, CurrentEmission, 1f));
        block.SetVector(TintID, new Vector4(CurrentTint.r, CurrentTint.g, CurrentTint.b, CurrentTint.a));
        Sprite sprite = GetSprite();
        // Without a sprite texture, the block keeps the texture set by an earlier Apply.
        if (sprite && sprite.texture)
        {
            block.SetTexture(MainTexID, sprite.texture);
        }
        r.SetPropertyBlock(block);
    }
}
