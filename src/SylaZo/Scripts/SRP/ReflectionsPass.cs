/*
 * Renders mirror reflections into a screen-sized temporary target with depth, cleared each frame
 * and exposed globally as _ReflectionsTexture. The first registered reflection object supplies the
 * reflection matrix. Renderers with a MirrorPrepass pass and then renderers with a Mirror pass are
 * drawn into that target, in that order. The pipeline schedules this pass only while a reflection
 * object is registered, so the special object list is non-empty here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SylaZo.Scripts.SRP
{
    internal class
        ReflectionsPass : RenderPass
    {
        private readonly int _reflectionsBufferRT = Shader.PropertyToID("_ReflectionsRT");
        private readonly int _reflectionsBufferTexture = Shader.PropertyToID("_ReflectionsTexture");

        private Material _mirrorMateiral;
        private ShaderTagId _mirrorPrepassName = new ShaderTagId("MirrorPrepass");
        private ShaderTagId _mirrorName = new ShaderTagId("Mirror");
        public override RenderPassType Type => RenderPassType.Reflections;
        protected override void DoRender(ScriptableRenderContext context, Camera camera, CullingResults cullResults, CameraSettings settings, List<SpecialRenderPassObject> specialObjects, SylaZoPipelineAsset asset, CommandBuffer cmd)
        {
            cmd.GetTemporaryRT(_reflectionsBufferRT, Screen.width, Screen.height, 24, FilterMode.Bilinear, RenderTextureFormat.ARGB32);
            cmd.SetRenderTarget(_reflectionsBufferRT);
            cmd.ClearRenderTarget(true, true, Color.clear);
            
            cmd.SetGlobalTexture(_reflectionsBufferTexture, _reflectionsBufferRT);

            // Only the first registered object is used. If it is not a RefleftionRenderingObject,
            // the cast yields null and _ReflectionTransformation keeps whatever value it had
            // before.
            RefleftionRenderingObject reflectionObject = specialObjects[0] as RefleftionRenderingObject;

            if (reflectionObject != null)
            {
                cmd.SetGlobalMatrix("_ReflectionTransformation", reflectionObject.GetReflectionMatrix());
            }

            context.ExecuteCommandBuffer(cmd);

            var prepassDrawingSettings = new DrawingSettings(_mirrorPrepassName, new SortingSettings(camera)
                                        {
                                            criteria = SortingCriteria.CommonOpaque
                                        });
            var prepassFilteringSettings = new FilteringSettings(RenderQueueRange.all);
            context.DrawRenderers(cullResults, ref prepassDrawingSettings, ref prepassFilteringSettings);

            var reflectionDrawingSettings = new DrawingSettings(_mirrorName, new SortingSettings(camera)
            {
                criteria = SortingCriteria.CommonOpaque
            });
            var reflectionFilteringSettings = new FilteringSettings(RenderQueueRange.all);
            context.DrawRenderers(cullResults, ref reflectionDrawingSettings, ref reflectionFilteringSettings);
            // Later passes do not draw into the reflection target, because RenderPass.Render
            // rebinds Target for each pass.
            context.Submit();
        }
    }
}
