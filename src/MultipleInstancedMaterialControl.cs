/*
 * Material control that also forwards each effect call to the other SimpleInstancedMaterialControl
 * components below it. Every override runs its own base behaviour first, then repeats the same
 * call on each listed control that still exists and is active in the hierarchy. When
 * autoFindControls is set, the list is rebuilt from the children, inactive ones included, on each
 * enable; otherwise the serialized list is used as assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultipleInstancedMaterialControl : SimpleInstancedMaterialControl
{
    [SerializeField]
    private bool autoFindControls = true;

    [SerializeField]
    private List<SimpleInstancedMaterialControl> controlled;

    public override void CheckForMaterialsToControl()
    {
        // This includes the component itself, since GetComponentsInChildren also searches its own
        // object.
        var materialControls = GetComponentsInChildren<SimpleInstancedMaterialControl>(true);

        // A length of 1 is this component alone, so there is nothing to forward to.
        if(materialControls.Length <= 1)
        {
            controlled = null;
            return;
        }

        // The capacity leaves out the one slot this component would take.
        controlled = new List<SimpleInstancedMaterialControl>(materialControls.Length - 1);

        foreach (var m in materialControls)
        {
            if(m == this)
            {
                continue;
            }

            controlled.Add(m);
        }
    }

    void OnAll(System.Action<SimpleInstancedMaterialControl> action)
    {
        if(controlled == null)
        {
            return;
        }

        for(int i = 0; i < controlled.Count; i++)
        {
            var control = controlled[i];
            // Destroyed entries test false, and inactive ones are skipped on each call rather than
            // removed from the list.
            if(control && control.gameObject.activeInHierarchy)
            {
                action(control);
            }
        }
    }


    void OnEnable()
    {
        if(autoFindControls)
        {
            CheckForMaterialsToControl();
        }
    }

    public override void FadeInEmission(float emissionValue, int fadeDuration)
    {
        base.FadeInEmission(emissionValue, fadeDuration);

        OnAll((c) => {c.FadeInEmission(emissionValue, fadeDuration);});
    }
    
    public override void FadeOutEmission(float emissionValue, int fadeDuration)
    {
        base.FadeOutEmission(emissionValue, fadeDuration);

        OnAll((c) => {c.FadeOutEmission(emissionValue, fadeDuration);});
    }

    public override void SetDefaultTintAndApply(Color color)
    {
        base.SetDefaultTintAndApply(color);

        OnAll((control) => {control.SetDefaultTintAndApply(color); });
    }

    public override void ShowObject()
    {
        base.ShowObject();

        OnAll((control) => { control.ShowObject(); });
    }

    public override void SetObjectVisibility(bool show)
    {
        base.SetObjectVisibility(show);

        OnAll((c) => c.SetObjectVisibility(show));
    }

    public override void ErrorBlink()
    {
        base.ErrorBlink();

        OnAll((c) => c.ErrorBlink());
    }

    public override void HighlightBlink()
    {
        base.HighlightBlink();

        OnAll((c) => c.HighlightBlink());
    }

    public override void StopHighlightBlink()
    {
        base.StopHighlightBlink();

        OnAll((c) => c.StopHighlightBlink());
    }

    public override void BlinkEmission(float emission, int numberOfBlinks, int blinkDuration)
    {
        base.BlinkEmission(emission, numberOfBlinks, blinkDuration);

        OnAll((c) => c.BlinkEmission(emission, numberOfBlinks, blinkDuration));
    }
}
