/*
 * Singleton settings asset listing the supported screen aspect presets, each with a camera zoom, a
 * UI fit ratio and bar prefabs for the past and present periods. It also holds the ratio limits
 * and a cheat that shows the application version.
 */
using System;
using System.Linq;
using ELRENOR;
using UnityEngine;
using SylaZo.Scripts.UI;

[ScriptableSingletonFolder("Parameters")]
public class ApplicationParameters : ScriptableObjectSingleton<ApplicationParameters>
{
    [Serializable]
    public struct sScreenRatio
    {
        public int width;
        public int height;
        public float cameraZoom;
        public float uiFitterRatio;
        public BaseGameBarUITH barPrefabPast;
        public BaseGameBarUITH barPrefabPresent;

        public BaseWindow barPrefab
        {
            // A location in the Present period gets the present bar; any other period gets the
            // past one.
            get
            {
                return Location.GetCurrentLocation().timePeriod == LevelTimePeriod.Present ? barPrefabPresent : barPrefabPast;
            }
        }
    }
	public sScreenRatio[] supportedRatios;
	public float maxRatio;
    public float maxRatioForBottomBar = 1.38f;
    public float customerBalloonScaleRatio = 1f;

    public sScreenRatio NearestRatio(float screenRatio)
	{
		// Picks the preset whose width/height is closest to the given ratio. With presets 16x9
		// (1.78) and 2x1 (2.0), a screen ratio of 2.1 selects 2x1. Ties keep array order, and an
		// empty array throws.
		return supportedRatios.OrderBy(presetRatio => Math.Abs(screenRatio - presetRatio.width / (float)presetRatio.height)).First();
	}

	#region Cheatz
	[CheatFunction(CheatCategory.Global, true)]
	static public void CheatDisplayVersionNumber()
	{
		CheatMessages.Display("Version : " + GetVersionNumber(), 0);
	}

	static public string GetVersionNumber()
	{
		return Application.version;
	}

	#endregion
}
