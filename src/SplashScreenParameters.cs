/*
 * Serializable singleton settings for the splash sequence: the background, a tap-to-skip flag and
 * an ordered list of sprite or video entries.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

/*!
*	This class stores splash screens information and states
*/
[System.Serializable]
public class SplashScreenParameters : ELRENOR.AutoSingleton<SplashScreenParameters>
{
	public enum eSplashScreenBackgroundType
	{
		sprite,
		color
	}

	public enum eSplashScreenImageMode
	{
		fullscreen,
		centered
	}

	[System.Serializable]
	public class Splash
	{
		public Sprite sprite;
		public string video;
		public float duration;
		/// <summary>
		/// When above zero, SplashscreenManager scales the image toward Mathf.Lerp(1, 1.5, zoom),
		/// so 0.5 gives 1.25.
		/// </summary>
		public float zoom;
		public eSplashScreenImageMode imageMode;
	}

	public eSplashScreenBackgroundType		backgroundType;
    public Color    backgroundColor;
    public Sprite backgroundSprite;
	public bool		canTapToSkip;
	public List<Splash>	splashs;
}
