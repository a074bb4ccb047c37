/*
 * Base for UI effects: Init gives every VFXAnimationState on this object's Animator a reference
 * back to the effect, and DestroyVFXAndCanvas removes both the effect and its parent canvas
 * object.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.Animations;

public class VFXUI : ELRENORMono
{
    [HideInInspector] public Canvas parentCanvas;

    public override IEnumerator Init()
    {
        var allBehaviours = GetComponent<Animator>().GetBehaviours<VFXAnimationState>(); 
        foreach (var b in allBehaviours)
        {
            b.parentVFX = this;
        }
        yield return base.Init();
    }

    public void DestroyVFXAndCanvas()
    {
        Destroy(gameObject);
        Destroy(parentCanvas.gameObject);
    }
}
