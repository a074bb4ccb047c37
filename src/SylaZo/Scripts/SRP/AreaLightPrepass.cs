/*
 * Prepares the area-light buffer. It publishes the area light's color and remap range, allocates a
 * 256x256 single-channel temporary target cleared to zero, and exposes that target globally as the
 * light buffer. Only in full lighting mode are renderers with an AreaLight shader pass drawn into
 * it, so other lit modes see an empty buffer. The pipeline activates this pass only while an
 * area-light object is registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SylaZo.Scripts.SRP
{
    public class AreaLightPrepass : RenderPass
    {
        private int _lightBufferRT = Shader.PropertyToID("_LightBufferRT");
        private ShaderTagId _areaLightsPassName = new ShaderTagId("AreaLight");
        private RenderTargetIdentifier _identifier;
        
        public static readonly int LightColorID1 = Shader.PropertyToID("_THLightColor1");
        public static readonly int LightRemapID1 = Shader.PropertyToID("_THLightRemap1");
        public static readonly int LightBuffer = Shader.PropertyToID("_THLightBuffer");
        public override RenderPassType Type => RenderPassType.AreaLight;
        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            // With no lighting nothing is set, and the pipeline does not schedule this pass in
            // that mode anyway.
            if (settings.LightMode == RenderingFeatureRichness.NoLighting)
                return;
            
            
            LightValues light = LightingSettings._areaLightValues;
            cmd.SetGlobalColor(LightColorID1, light.LightColor);
            cmd.SetGlobalVector(LightRemapID1, light.ColorRemapRange);
            
            cmd.GetTemporaryRT(_lightBufferRT, 256, 256, 0, FilterMode.Bilinear, RenderTextureFormat.R8);
            cmd.SetRenderTarget(_lightBufferRT);
            cmd.ClearRenderTarget(false, true, Color.clear);

            cmd.SetGlobalTexture(LightBuffer, _lightBufferRT);
            // The buffer must run before DrawRenderers so the draws land in the light buffer
            // instead of the pass's default target.
            context.ExecuteCommandBuffer(cmd);
            
            if (settings.LightMode == RenderingFeatureRichness.FullLighting)
            {
                var drawingSettings = new DrawingSettings(_areaLightsPassName, new SortingSettings(camera)
                {
                    criteria = SortingCriteria.OptimizeStateChanges
                });

                var filteringSettings = new FilteringSettings(RenderQueueRange.all);

                context.DrawRenderers(cullResults, ref drawingSettings, ref filteringSettings);    
            }
            
        }
    }
}
