/*
 * Publishes the primary light's color and remap range as globals and toggles the area-light shader
 * keyword. This pass runs first in the pipeline's order, so every later pass, including the
 * area-light prepass, sees these values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SylaZo.Scripts.SRP
{
    public class
        LightingSetup : RenderPass
    {
        public static readonly int LightColorID0 = Shader.PropertyToID("_THLightColor0");
        public static readonly int LightRemapID0 = Shader.PropertyToID("_THLightRemap0");
        public override RenderPassType Type => RenderPassType.LightSetup;

        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            LightValues light;
            // No lighting forces the neutral values. Any other mode uses the override setting when
            // it is set and the current setting otherwise.
            switch (settings.LightMode)
            {
                case RenderingFeatureRichness.NoLighting:
                    light = LightValues.Neutral;
                    break;
                default:
                    if(LightingSettings._overrideLightSetting != null)
                        light = (LightValues) LightingSettings._overrideLightSetting;
                    else
                    {
                        light = LightingSettings._currentLightSetting;
                    }
                    break;
            }

            cmd.SetGlobalColor(LightColorID0, light.LightColor);
            cmd.SetGlobalVector(LightRemapID0, light.ColorRemapRange);
            
            // The keyword is on only when an area-light object is registered and the camera uses
            // full lighting, the same case in which the area-light prepass draws into its buffer.
            if(SylaZoRenderPipeline.ActivePassesFlags.HasFlag(RenderPassType.AreaLight) && settings.LightMode == RenderingFeatureRichness.FullLighting)
                cmd.EnableShaderKeyword("GraphicsFeatureAreaLight");
            else
            {
                cmd.DisableShaderKeyword("GraphicsFeatureAreaLight");
            }
            
            
            context.ExecuteCommandBuffer(cmd);
        }
    }
}
