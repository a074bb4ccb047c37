/*
 * Base component that registers itself with the render pipeline while enabled and unregisters when
 * disabled, so the pipeline can pick it up for the pass named by RequiredType. ExecuteInEditMode
 * keeps this registration working in the editor too.
 */
using UnityEngine;
using SylaZo.Scripts.SRP;

[ExecuteInEditMode]
public abstract class SpecialRenderPassObject : MonoBehaviour {
    public abstract SylaZo.Scripts.SRP.RenderPassType RequiredType { get; }

    /// <summary>
    /// Overrides must call this base method, or the pipeline never learns of the object.
    /// </summary>
    [RequireBaseCall]
    protected virtual void OnEnable() {
        SylaZoRenderPipeline.RegisterSpecialRenderPassObject(this);
    }

    /// <summary>
    /// Overrides must call this base method, or the pipeline keeps the disabled object registered.
    /// </summary>
    [RequireBaseCall]
    protected virtual void OnDisable() {
        SylaZoRenderPipeline.UnregisterSpecialRenderPassObject(this);
    }
}
