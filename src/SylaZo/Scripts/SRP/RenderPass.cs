/*
 * Base for every pipeline pass. Render picks the pass's target, binds it on a pooled command
 * buffer with the camera target as depth, and hands the buffer to DoRender, which must execute it
 * before Render returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;

namespace SylaZo.Scripts.SRP
{
    public abstract class RenderPass
    {
        
        protected RenderTargetIdentifier Target;
        public abstract RenderPassType Type { get; }
        protected abstract void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd);

        public virtual bool IsBlitPass => false;
        
        public void Render(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, ref int blitPassCount)
        {
            // Blit passes decrement first. With one blit pass, the passes before it see 1 and draw
            // to the back buffer, while the blit pass sees 0 and draws to the camera target.
            if (IsBlitPass)
            {
                blitPassCount--;
            }
            var cmd = CommandBufferPool.Get("ClearPass");

            if (blitPassCount % 2 == 0)
            {
                Target = BuiltinRenderTextureType.CameraTarget;
            }
            else
            {
                Target = SylaZoRenderPipeline.BackBufferID;
            }

            cmd.SetRenderTarget(Target, BuiltinRenderTextureType.CameraTarget);
            DoRender(context, camera, cullResults, settings, specialObjects, asset, cmd);
            CommandBufferPool.Release(cmd);
        }
    }
}
