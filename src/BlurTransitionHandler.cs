/*
 * Produces a blurred still of the screen for minigame transitions. DoBlur stores the camera and
 * callback and starts a coroutine that requests a frame capture, waits two frames and copies the
 * capture into two screen-sized render textures. It then runs twenty frames of blur, each blurring
 * horizontally and then vertically by ping-ponging between the textures. Every pass makes the
 * camera clear to the latest result and override the cameras beneath it; disabling the component
 * destroys the textures and turns that override off. For minigames the camera is also disabled
 * during the capture, then zoomed in with a tween that calls OnZoomDone at the end.
 */
using System;
using System.Collections;
using DG.Tweening;

using MiveRix;
using SylaZo.Scripts.SRP;
using UnityEngine;


public class BlurTransitionHandler : MonoBehaviour
{
    private RenderTexture _blurTextureA;
    private RenderTexture _blurTextureB;
    private DoubleBuffer _buffers;

    private readonly int _blurOffsetStepID = Shader.PropertyToID("_OffsetStep");
    private readonly int _colorFactorID = Shader.PropertyToID("_ColorFactor");
    
    private Material _blurMaterial;
    private Action _onBlurStarted;
    public Action OnZoomDone;
    public Camera Camera { get; private set; }

    #region Unity Messages

    private void Awake()
    {
        
    }
    
    private void OnDisable()
    {
        Destroy(_blurTextureA);
        Destroy(_blurTextureB);

        if (Camera != null)
        {
            Camera.GetSettingsHolder().Settings.OverridesUnderlyingCameras = false;
        }
    }

    #endregion

    #region Public Methodes

    public void DoBlur(Camera camera, bool onlyFirstCamera, bool doZoomIn = true, float colorFactor = 1, Action onBlurStarted = null)
    {
        Camera = camera;
        _onBlurStarted = onBlurStarted;
        
        StartCoroutine(DoBlurInternal(doZoomIn, colorFactor, onlyFirstCamera));
    }
    
    public void DoBlurIteration(Vector2 stepSize, float colorFactor, bool invertUVVertical = false)
    {
        // The z component carries the vertical UV flip for the shader: -1 flips, 1 leaves the
        // image as is.
        Vector3 offsetStep = stepSize;
        offsetStep.z = invertUVVertical ? -1 : 1;
        
        _blurMaterial.SetVector(_blurOffsetStepID, offsetStep);
        _blurMaterial.SetFloat(_colorFactorID, colorFactor * 0.25f);
        // Reads the front texture and writes the back one; Flip then makes the new result the
        // front for the next pass, so passes build on each other.
        Graphics.Blit(_buffers.FrontBuffer, _buffers.BackBuffer, _blurMaterial);
        Camera.GetSettingsHolder().Settings.ClearRenderTexture = _buffers.BackBuffer;
        Camera.GetSettingsHolder().Settings.OverridesUnderlyingCameras = true;
        _buffers.Flip();
    }
    
    #endregion

    #region Coroutines

    private IEnumerator DoBlurInternal(bool isMinigame, float colorFactor, bool onlyFirstCamera)
    {
        if (isMinigame)
        {
            Camera.enabled = false;
        }
        
        SylaZoRenderPipeline.RequestFrameCapture(onlyFirstCamera);
        yield return null;
        yield return null;

        _onBlurStarted?.Invoke();

        _blurMaterial = Instantiate(ScriptableSingleton<THMinigameSetup>.Instance.BlurMaterial);

        // Created once at the current screen size and reused across blurs until OnDisable destroys
        // them.
        if (_blurTextureA == null)
        {
            _blurTextureA = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            _blurTextureA.Create();
        }
		
        if (_blurTextureB == null)
        {
            _blurTextureB = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            _blurTextureB.Create();
        }
        
        Graphics.Blit(SylaZoRenderPipeline.ScreenshotRenderTexture, _blurTextureA);
        Graphics.Blit(SylaZoRenderPipeline.ScreenshotRenderTexture, _blurTextureB);

        _buffers = new DoubleBuffer(_blurTextureA, _blurTextureB);

        if (isMinigame)
        {
            Camera.enabled = true;
            // The tween works on 1/size: orthographicSize jumps to 50 and 1/size moves from 0.02
            // back to the original value along the popup curve, e.g. an original size 5 tweens
            // 0.02 to 0.2.
            float startSize = 1 / Camera.orthographicSize;
			
            Camera.orthographicSize = 50;
            DOTween.To(() => 1 / Camera.orthographicSize, value => Camera.orthographicSize = 1 / value, startSize, ScriptableSingleton<THMinigameSetup>.Instance.MinigamePopupCurve.GetDuration())
                .SetEase(ScriptableSingleton<THMinigameSetup>.Instance.MinigamePopupCurve).OnComplete(() => OnZoomDone?.Invoke());
        }
        
        // Spreads the color factor over all 40 passes: colorFactor 0.6 gives 1 - 0.4/40 = 0.99 per
        // pass.
        float perIterationColorFactor = 1 - (1 - colorFactor) / 40;
        
        for (int i = 0; i < 20; i++)
        {
            // Offsets grow with the pass index, from 0 up to 0.019; the UV flip is asked for only
            // on the very first pass, which reads the raw capture, on platforms whose UVs start at
            // the top.
            DoBlurIteration(
                Vector3.right * 0.001f * i,
                perIterationColorFactor,
                i == 0 && SystemInfo.graphicsUVStartsAtTop);
            
            DoBlurIteration(
                Vector3.up * 0.001f * i,
                perIterationColorFactor);
            yield return null;
        }
    }

    /// <summary>
    /// Pairs two textures and swaps which one is read (front) and which is written (back) on each
    /// Flip.
    /// </summary>
    private class DoubleBuffer
    {
        private readonly RenderTexture _a;
        private readonly RenderTexture _b;
        private bool _buffersFlipped;

        public DoubleBuffer(RenderTexture a, RenderTexture b)
        {
            _a = a;
            _b = b;
        }
        
        public RenderTexture BackBuffer => _buffersFlipped ? _a : _b;
        public RenderTexture FrontBuffer => _buffersFlipped ? _b : _a;
        
        public void Flip()
        {
            _buffersFlipped = !_buffersFlipped;
        }
    }

    #endregion
}
