/*
 * Copies the current target into a new RenderTexture kept on the pipeline, destroying the previous
 * capture first so only the latest frame is kept. It runs last in the pass order, after the
 * pipeline has taken a pending capture request for this camera.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;

namespace SylaZo.Scripts.SRP
{
    public class
        ScreenshotRenderPass : RenderPass
    {
        public override RenderPassType Type => RenderPassType.Screenshot;

        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            //Release previously captured RenderTexture
            if (SylaZoRenderPipeline.ScreenshotRenderTexture != null)
                Object.Destroy(SylaZoRenderPipeline.ScreenshotRenderTexture);
        
            // Capture Frame
            SylaZoRenderPipeline.ScreenshotRenderTexture = new RenderTexture(camera.pixelWidth, camera.pixelHeight, 0, RenderTextureFormat.ARGB32);
            cmd.Blit(BuiltinRenderTextureType.CurrentActive, SylaZoRenderPipeline.ScreenshotRenderTexture);
        
            context.ExecuteCommandBuffer(cmd);
        
        }
    }
}
