/*
 * Draws opaque renderers that have a PastLevelTransition shader pass, over all layers, as the
 * pipeline's one blit pass. Because it is a blit pass, the pipeline allocates the back buffer and
 * the passes before it render there. This pass then draws to the camera target, where its shaders
 * can read the earlier image through the back buffer's global texture name.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;

namespace SylaZo.Scripts.SRP
{
    public class
        PastLevelTransitionPass : RenderPass
    {
        /// <summary>
        /// Marks this pass for the target switching in RenderPass.Render.
        /// </summary>
        public override bool IsBlitPass => true;
        public override RenderPassType Type => RenderPassType.PastLevelTransition;
        
        private readonly ShaderTagId _shaderPassName = new ShaderTagId("PastLevelTransition");

        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            
            context.ExecuteCommandBuffer(cmd);
            
            RenderOpaque(context, camera, cullResults);
        }
        
        private void RenderOpaque(ScriptableRenderContext context, Camera camera, CullingResults cullResults)
        {
            var drawingSettings = new DrawingSettings(_shaderPassName, new SortingSettings(camera)
            {
                criteria = SortingCriteria.CommonOpaque
            });
            
            drawingSettings.SetShaderPassName(1, _shaderPassName);
            
            var filteringSettings = new FilteringSettings(RenderQueueRange.opaque)
            {
                renderQueueRange = RenderQueueRange.opaque
            };
            context.DrawRenderers(cullResults, ref drawingSettings, ref filteringSettings);
        }

    }
}
