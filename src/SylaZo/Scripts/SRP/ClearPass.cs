/*
 * Sets the global outline parameters and clears the current target before the scene is drawn. For
 * non-game cameras the outline offset is float.MaxValue instead of 0.04. Scene-view cameras and
 * cameras whose clear flags are Nothing skip clearing entirely.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SylaZo.Scripts.SRP
{
    public class
        ClearPass : RenderPass
    {
        public override RenderPassType Type => RenderPassType.Clear;
        
        private readonly int _outlineWidthID = Shader.PropertyToID("_OutlineWidth");
        private readonly int _outlineColorID = Shader.PropertyToID("_OutlineColor");
        private readonly int _outlineOffsetID = Shader.PropertyToID("_OutlineOffset");
        
        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            float width = camera.cameraType == CameraType.Game ? 0.04f : float.MaxValue;   
            cmd.SetGlobalFloat(_outlineWidthID, asset.OutlineWidth);
            cmd.SetGlobalColor(_outlineColorID, asset.OutlineColor);
            cmd.SetGlobalFloat(_outlineOffsetID, width);

            if (camera.cameraType != CameraType.SceneView && camera.clearFlags != CameraClearFlags.Nothing)
            {
                // Without a clear texture, depth is always cleared but color only for Skybox or
                // Color flags, so a Depth-only camera keeps the previous color. With one, the
                // texture is copied into Target and only depth is cleared.
                if(settings.ClearRenderTexture == null)
                    cmd.ClearRenderTarget(true, camera.clearFlags == CameraClearFlags.Skybox || camera.clearFlags == CameraClearFlags.Color, camera.backgroundColor);
                else
                {
                    cmd.Blit(settings.ClearRenderTexture, Target);
                    cmd.ClearRenderTarget(true, false, Color.clear);
                }
            }
            
            context.ExecuteCommandBuffer(cmd);
        }
    }
}
