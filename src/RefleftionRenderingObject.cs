/*
 * Base for objects drawn in the pipeline's reflection pass; each subclass supplies the matrix that
 * maps geometry into its reflection.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public abstract class RefleftionRenderingObject : SpecialRenderPassObject {
    public abstract Matrix4x4 GetReflectionMatrix();
    public override SylaZo.Scripts.SRP.RenderPassType RequiredType => SylaZo.Scripts.SRP.RenderPassType.Reflections;
}
