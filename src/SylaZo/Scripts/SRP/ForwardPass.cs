/*
 * Draws the scene's main geometry: opaque renderers first, then transparent ones, both limited to
 * the camera's culling mask. Shaders are matched by the SRPDefaultUnlit tag, with a second pass
 * slot for outlines on opaques. The pipeline lists this pass after the clear, reflection and
 * area-light passes, so the globals and buffers those passes set are already in place when these
 * draws run.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine;


namespace SylaZo.Scripts.SRP
{
    public class
        ForwardPass : RenderPass
    {
        /// <summary>
        /// Pass tags used by Unity's built-in pipeline, gathered into SLegacyPassNames below.
        /// </summary>
        public static readonly ShaderTagId SAlwaysName = new ShaderTagId("Always");
        public static readonly ShaderTagId SForwardBaseName = new ShaderTagId("ForwardBase");
        public static readonly ShaderTagId SPrepassBaseName = new ShaderTagId("PrepassBase");
        public static readonly ShaderTagId SVertexName = new ShaderTagId("Vertex");
        public static readonly ShaderTagId SVertexLmrgbmName = new ShaderTagId("VertexLMRGBM");
        
        static readonly ShaderTagId SVertexLmName = new ShaderTagId("VertexLM");
        public static readonly ShaderTagId[] SLegacyPassNames = {SAlwaysName, SForwardBaseName, SPrepassBaseName, SVertexName, SVertexLmrgbmName, SVertexLmName};

        public override RenderPassType Type => RenderPassType.Forward;

        private ShaderTagId _defaultPassName = new ShaderTagId("SRPDefaultUnlit");
        private ShaderTagId _outlinePassName = new ShaderTagId("Outline");

        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            // Executes the buffer first so the render target chosen by RenderPass.Render is bound
            // before any DrawRenderers call.
            context.ExecuteCommandBuffer(cmd);
            
            RenderOpaque(context, camera, cullResults);
            RenderTransparent(context, camera, cullResults);
        }
        
        private void RenderOpaque(ScriptableRenderContext context, Camera camera, CullingResults cullResults)
        {
            var drawingSettings = new DrawingSettings(_defaultPassName, new SortingSettings(camera)
                              {
                                  criteria = SortingCriteria.CommonOpaque
                              });
            
            // Pass slot 1 adds the Outline tag, so an opaque object whose shader has both passes
            // gets both drawn within the opaque queue range.
            drawingSettings.SetShaderPassName(1, _outlinePassName);
            
            var filteringSettings = new FilteringSettings(RenderQueueRange.opaque)
                              {
                                  renderQueueRange = RenderQueueRange.opaque,
                                  layerMask = camera.cullingMask
                              };
            context.DrawRenderers(cullResults, ref drawingSettings, ref filteringSettings);
        }

        private void RenderTransparent(ScriptableRenderContext context, Camera camera, CullingResults cullResults)
        {
            var drawingSettings = new DrawingSettings(_defaultPassName, new SortingSettings(camera)
                          {
                              criteria = SortingCriteria.CommonTransparent
                          });
            
            // Slot 1 is set to the same SRPDefaultUnlit tag, and no Outline tag is used for
            // transparents, which are sorted by the common transparent criteria.
            drawingSettings.SetShaderPassName(1, _defaultPassName);
            var filteringSettings = new FilteringSettings(RenderQueueRange.transparent)
                          {
                              renderQueueRange = RenderQueueRange.transparent,
                              layerMask = camera.cullingMask
                          };
            context.DrawRenderers(cullResults, ref drawingSettings, ref filteringSettings);
        }
    }
}
