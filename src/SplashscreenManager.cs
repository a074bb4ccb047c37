using DG.Tweening;
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Base startup Manager to handle Splash screens at the startup
/// 
/// Inherits this component and override "LoadFirstScene" to load your first scene 
/// (which must not contain the SplashscreenManager, if you wish to reload the game)
/// 
/// </summary>
public class SplashscreenManager : ELRENOR.ELRENORMono
{
	/// <summary>
	/// Maximum seconds to wait for a video to prepare before playing it anyway.
	/// </summary>
	private float _waitTime = 20f; // Let the OS some time to setup
	
	[SerializeField]
	VideoPlayer _currentVideoPlayer;
	[SerializeField]
	protected Canvas _canvas;

	List<VideoPlayer> _videoPlayers;
	protected Image bgImage;
	
	[HideInInspector]
	public bool isDisableSDKs;

	/// <summary>
	/// Call only after SplashScreenParameters is filled in. Every video is prepared up front,
	/// before any splash is shown.
	/// </summary>
	public void StartDisplayingSplashes()
	{
		// instantiate all videos
		// hack because we cannot prepare multiple videos from code.

		_videoPlayers = new List<VideoPlayer>();

		var mainCam = Camera.main;

		foreach (var splash in AutoSingleton<SplashScreenParameters>.Instance.splashs)
		{
			if (splash.video != null)
			{
				var go = new GameObject(splash.video.ToLower());

				var vp = go.AddComponent<VideoPlayer>();
				// Videos draw on the main camera's near plane, which is why the canvas is disabled
				// during playback.
				vp.renderMode = VideoRenderMode.CameraNearPlane;
				// Playback starts only from DisplaySplashes.
				vp.playOnAwake = false;
				vp.waitForFirstFrame = false;

				vp.targetCamera = mainCam;
				vp.url = splash.video;
				vp.aspectRatio = VideoAspectRatio.Stretch;

				vp.Prepare();

				_videoPlayers.Add(vp);
			}
		}

        Sprite sprite = null;
        if (AutoSingleton<SplashScreenParameters>.Instance.backgroundType == SplashScreenParameters.eSplashScreenBackgroundType.sprite)
		{
            sprite = AutoSingleton<SplashScreenParameters>.Instance.backgroundSprite;
        }

        // The name is given, so a null sprite is allowed here.
        bgImage = this.CreateImage(sprite, "background", true);
        // Kept hidden until the first image splash.
        bgImage.gameObject.SetActive(false);

        // Change the background color if needed
        if (AutoSingleton<SplashScreenParameters>.Instance.backgroundType == SplashScreenParameters.eSplashScreenBackgroundType.color)
        {
            bgImage.color = AutoSingleton<SplashScreenParameters>.Instance.backgroundColor;
		}

		StartCoroutine(DisplaySplashes());
	}

    private Image CreateImage(Sprite sprite, string name = "", bool fullscreen = true)
    {
        var go = new GameObject();
        // With an empty name, sprite.name is used, so sprite must not be null in that case.
        go.name = string.IsNullOrEmpty(name) ? sprite.name : name;

        Debug.Log("Start splash screen manager with name " + go.name);

        var image = go.AddComponent<UnityEngine.UI.Image>();
        var rc = go.GetComponent<RectTransform>();

        image.sprite = sprite;

        //preserve aspect ratio
        image.preserveAspect = true;

        // Passing false keeps local values, so the anchors below are relative to this object.
        go.transform.SetParent(this.transformCached, false);

        //full screen
        if (fullscreen == true)
        {
            // Stretches to the parent with zero offsets; preserveAspect still fits the sprite
            // inside.
            rc.anchorMin = new Vector2(0, 0);
            rc.anchorMax = new Vector2(1, 1);

            rc.offsetMax = new Vector2(0, 0);
            rc.offsetMin = new Vector2(0, 0);
        }
        //native
        else
        {
            image.SetNativeSize();
        }

        return image;
    }

    IEnumerator DisplaySplashes() {

		Debug.Log("Display splashes");
		foreach(var splash in AutoSingleton<SplashScreenParameters>.Instance.splashs)
		{
			yield return new WaitForEndOfFrame(); // Give 1 frame to restore scale etc if DOTween was still tweening

			if (splash.video != null)
			{
				Debug.Log("playing video at : " + splash.video);

				_canvas.enabled = false;

				// Players are matched by url, so repeated urls reuse the first matching player.
				_currentVideoPlayer = _videoPlayers.Where(x=>x.url == splash.video).ToList().First();
				Debug.Log("video player url : " + _currentVideoPlayer.url);
				Debug.Log("beforefunction prepare " + _currentVideoPlayer.isPrepared);
				// After this deadline, Play is called even if preparation has not finished.
				float t = Time.time + _waitTime;
				while (!_currentVideoPlayer.isPrepared)
				{	//wait until the end of the prepare loading to play
					if (Time.time >= t) {
						break;
					}
					yield return null;
				}

				yield return null;

				_currentVideoPlayer.Play();
				// Waits until playback ends.
				while (_currentVideoPlayer.isPlaying)
				{
					yield return null;
				}

				_currentVideoPlayer.enabled = false;
				_canvas.enabled = true;
			}
			else // IMAGE
			{
                // Shown from the first image splash on; this method never hides it again.
                bgImage.gameObject.SetActive(true);

				yield return new WaitForEndOfFrame(); // Give 1 frame to restore scale etc if DOTween was still tweening
				Debug.Log("playing splash image");

				_currentImage = CreateImage(splash.sprite, "", (splash.imageMode == SplashScreenParameters.eSplashScreenImageMode.fullscreen));
				var time = splash.duration;

				// Starts fully transparent so the fade-in is visible.
				_currentImage.color = new Color(_currentImage.color.r, _currentImage.color.g, _currentImage.color.b, 0);

				if (splash.zoom > 0) {
					// Zoom 0..1 maps to scale 1..1.5, e.g. zoom 0.5 gives 1.25, over the whole
					// duration. Lerp clamps, so values above 1 give 1.5.
					var targetScale = Mathf.Lerp(1,1.5f,splash.zoom);
					_currentImage.transform.DOScale(new Vector3(targetScale, targetScale, 1), time);
				}
				// For duration 5: fade in over 0-1 s, fade out over 4-5 s, 5 s in total.
				_currentImage.DOFade(1, time * 0.2f);
				yield return new WaitForSeconds(time * 0.8f);
				_currentImage.DOFade(0, time * 0.2f);
				yield return new WaitForSeconds(time * 0.2f);

				// The image object stays in the hierarchy, only disabled.
				_currentImage.enabled = false;
				_currentImage = null;
                Debug.Log("end playing splash image");
            }
		}

		yield return LoadFirstScene();
	}

	// Local data
    Image _currentImage;

    void Update()
	{
		if(AutoSingleton<SplashScreenParameters>.Instance.canTapToSkip == true && Input.GetMouseButtonDown(0))
		{
			// Stops DisplaySplashes. DOTween tweens are not coroutines and keep running.
			StopAllCoroutines ();
            if (_currentVideoPlayer) {
                _currentVideoPlayer.enabled = false;
            }
            if (_currentImage != null)
            {
                _currentImage.enabled = false;
            }

            StartCoroutine (LoadFirstScene ());

			// Only one call because it waits for the scene to be loaded.
			AutoSingleton<SplashScreenParameters>.Instance.canTapToSkip = false;
		}
	}

	/// <summary>
	/// Override to load the first scene; the base loads nothing.
	/// </summary>
	protected virtual IEnumerator LoadFirstScene() { yield break; }
}
