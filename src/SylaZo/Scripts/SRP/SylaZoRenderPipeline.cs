/*
 * Custom render pipeline that renders each camera through a fixed list of passes filtered by
 * flags. Objects register by pass type, and any pass beyond clear, light setup and forward turns
 * on only while its list holds an object. For each camera, Render picks the active passes,
 * allocates the back buffer when a blit pass is present, culls, and runs each pass with its type's
 * objects and the running blit count. A requested screenshot is added for one camera and then
 * cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = System.Object;

namespace SylaZo.Scripts.SRP
{
    /// <summary>
    /// Bit flags, so the active set can be combined and tested with a mask. Each value needs its
    /// own bit.
    /// </summary>
    [Flags]
    public enum RenderPassType
    {
        Clear = 1 << 0,
        LightSetup = 1 << 1,
        Forward = 1 << 2,
        Screenshot = 1 << 3,
        PastLevelTransition = 1 << 4,
        Reflections = 1 << 5,
        AreaLight = 1 << 6
    }

    public class SylaZoRenderPipeline : RenderPipeline
    {
        private const RenderPassType DefaultPasses = RenderPassType.Clear | RenderPassType.LightSetup | RenderPassType.Forward;
        public static RenderPassType ActivePassesFlags { get; private set; }
        private static Dictionary<RenderPassType, List<SpecialRenderPassObject>> _specialRenderPassObjects;

        public static readonly int BackBufferID = Shader.PropertyToID("_UHSRPBackBuffer");

        public static void RegisterSpecialRenderPassObject(SpecialRenderPassObject obj)
        {
            // No lookup can miss, because the static constructor creates a list for every enum
            // value. The same object can be added more than once.
            _specialRenderPassObjects[obj.RequiredType].Add(obj);
            UpdatePassesFlag();
        }
        private static void UpdatePassesFlag()
        {
            // Rebuilt from scratch on each call, so a type's flag drops as soon as its list
            // empties.
            ActivePassesFlags = DefaultPasses;
            foreach (KeyValuePair<RenderPassType, List<SpecialRenderPassObject>> keyValuePair in _specialRenderPassObjects)
            {
                if (keyValuePair.Value.Count > 0)
                {
                    ActivePassesFlags |= keyValuePair.Key;
                }
            }
        }
        /// <summary>
        /// Removes one occurrence only, so an object registered twice needs two calls before its
        /// flag clears.
        /// </summary>
        public static void UnregisterSpecialRenderPassObject(SpecialRenderPassObject obj)
        {
            if (_specialRenderPassObjects[obj.RequiredType].Contains(obj))
            {
                _specialRenderPassObjects[obj.RequiredType].Remove(obj);
            }
            UpdatePassesFlag();
        }

        static SylaZoRenderPipeline()
        {
            _specialRenderPassObjects = new Dictionary<RenderPassType, List<SpecialRenderPassObject>>();

            foreach (RenderPassType p in System.Enum.GetValues(typeof(RenderPassType)))
            {
                _specialRenderPassObjects[p] = new List<SpecialRenderPassObject>();
            }

            UpdatePassesFlag();

        }

        public readonly SylaZoPipelineAsset Asset;

        public SylaZoRenderPipeline(SylaZoPipelineAsset sylaZoPipelineAsset)
        {
            Asset = sylaZoPipelineAsset;
        }
        
        /// <summary>
        /// Array order is the execution order: light setup first, then area light, clear,
        /// reflections and forward, with the transition blit and the screenshot last.
        /// </summary>
        private readonly RenderPass[] _renderPasses = {
            new LightingSetup(), 
            new AreaLightPrepass(), 
            new ClearPass(), 
            new ReflectionsPass(), 
            new ForwardPass(),  
            new PastLevelTransitionPass(),
            new ScreenshotRenderPass()
        };
                
        protected override void Render(ScriptableRenderContext context, Camera[] cameras)
        {

            // Rendering starts at the last camera whose settings override underlying cameras. With
            // cameras A, B and C and only B overriding, A is skipped and B and C render. Cameras
            // without a settings holder never set the start index.
            int skipCount = 0;

            for (var i = 0; i < cameras.Length; i++)
            {
                CameraSettingsHolder csh = cameras[i].GetComponent<CameraSettingsHolder>();
                if(csh == null)
                    continue;
                if (csh.Settings.OverridesUnderlyingCameras)
                {
                    skipCount = i;
                }
            }
            
            for (int i = skipCount; i < cameras.Length; i++)
            {
                Camera camera = cameras[i];
                
                context.SetupCameraProperties(camera);
                
                CameraSettings cameraSettings = CameraSettings.GetForCamera(camera);
                
                int blitPassC;

                List<RenderPass> activePasses = GetActiveRenderPasses(cameraSettings, out blitPassC, i == cameras.Length - 1);

                // The back buffer is a temporary target at camera resolution, allocated only when
                // some active pass is a blit pass.
                if (blitPassC > 0)
                {
                    var cmd = CommandBufferPool.Get("yo");
                    cmd.GetTemporaryRT(BackBufferID, camera.pixelWidth, camera.pixelHeight, 0, FilterMode.Point, RenderTextureFormat.ARGB32);
                    context.ExecuteCommandBuffer(cmd);
                    CommandBufferPool.Release(cmd);
                }

                if (!camera.TryGetCullingParameters(out ScriptableCullingParameters cullingParameters))
                {
                    continue;
                }
                
                var cullResults = context.Cull(ref cullingParameters);

                foreach (var activePass in activePasses)
                {
                    activePass.Render(context, camera, cullResults, cameraSettings, _specialRenderPassObjects[activePass.Type], Asset, ref blitPassC);
                    
                }

                context.Submit();
            }
        }

        private List<RenderPass> GetActiveRenderPasses(CameraSettings cameraSettings, out int blitPassCount, bool isLastCamera)
        {
            blitPassCount = 0;
            var activePasses = new List<RenderPass>();

            RenderPassType newFlags;
            // No lighting ignores registered objects and uses only the three default passes.
            if (cameraSettings.LightMode == RenderingFeatureRichness.NoLighting)
            {
                newFlags = RenderPassType.Clear | RenderPassType.LightSetup | RenderPassType.Forward;
            }
            else
            {
                newFlags = ActivePassesFlags;
            }

            // The XOR binds tighter than &&. A first-camera request matches any camera that is not
            // last in the array, and a last-camera request matches only the last one. An unmatched
            // request stays pending for later cameras or frames.
            if (_screenCaptureRequested && _screenshotFirstCamera ^ isLastCamera)
            {
                newFlags |= RenderPassType.Screenshot;
                _screenCaptureRequested = false;
            }

            for(int i = 0; i < _renderPasses.Length; i++)
            {
                RenderPass pass = _renderPasses[i];
                // Passes are kept in array order, and each blit pass included raises the count
                // that RenderPass.Render later counts down.
                if (((int) pass.Type & (int) newFlags) > 0)
                {
                    if (pass.IsBlitPass)
                    {
                        blitPassCount++;    
                    }

                    activePasses.Add(pass);
                }
            }

            return activePasses;
        }


        private static bool _screenCaptureRequested;

        public static RenderTexture ScreenshotRenderTexture = null;

        public static void RequestFrameCapture(bool firstCamera)
        {
            _screenCaptureRequested = true;
            _screenshotFirstCamera = firstCamera;
        }
        private static bool _screenshotFirstCamera;
    }
}
