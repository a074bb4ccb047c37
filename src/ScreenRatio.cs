/*
 * After each level load, starts polling the screen aspect. When the aspect changes, it applies the
 * nearest preset from ApplicationParameters: it swaps the bottom bar window if the preset's bar
 * prefab differs, sets the camera zoom, re-lays out PlaneProj and raises ratioChanged. The event
 * listeners are removed on destroy.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;

public class ScreenRatio : ELRENORMono
{
    /// <summary>
    /// A value of -1 can never match a real ratio, so the first poll always applies a preset.
    /// </summary>
    private float previousScreenRatio = -1;
	private BaseWindow currentBarPrefab;
	private float screenRatio;
	private BaseWindow currentBar;
	private const float updateTime = .3f;
	private CameraGroup _cameraGroup;
	public CameraGroup CameraGroup
	{
		get
		{
			if (_cameraGroup == null)
			{
				_cameraGroup = PlaneProj.GetMainCamera().gameObject.GetComponent<CameraGroup>();
			}

			return _cameraGroup;
		}
	}

	protected void Awake()
	{
		GameEventSystem.Events.levelLoaded.AddListener((LevelComposition lc) =>
		{
			StartCoroutine(CheckRatioChange());
		}, this);
	}

	public void OnDestroy()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	// Initialization
	public override IEnumerator Init ()
	{
		screenRatio = (float)Screen.width / Screen.height;
        yield break;
	}
	
	private IEnumerator CheckRatioChange()
	{
		while (true)
		{
			screenRatio = (float)Screen.width / Screen.height;
			// The 0.01 threshold ignores tiny float drift. Checks run every 0.3 s of scaled time.
			if (Math.Abs(previousScreenRatio - screenRatio) > 0.01f)
			{
				previousScreenRatio = screenRatio;
				ApplicationParameters.sScreenRatio nearestRatio = ScriptableObjectSingleton<ApplicationParameters>.Instance.NearestRatio(screenRatio);
				OnRatioChange(nearestRatio);
			}

			yield return new WaitForSeconds(updateTime);
		}
	}

    private void OnRatioChange(ApplicationParameters.sScreenRatio newRatio)
	{
		if (newRatio.barPrefab != currentBarPrefab && LevelScheduler.Instance)
		{
			// In the intro level the old bar is destroyed and no new one is created.
			// currentBarPrefab stays unchanged, so a later ratio change outside the intro pops the
			// bar.
			if (LevelScheduler.Instance.CurrentLevel.isGameIntro)
			{
				if (currentBar != null)
				{
					Destroy(currentBar.gameObject);
				}
			}
			else
			{
				if (currentBar != null)
				{
					currentBar.ForceClose();
				}

				currentBarPrefab = newRatio.barPrefab;
				currentBar = PopupManager.PopWindow<BaseWindow>(currentBarPrefab, false);
			}

		}
		// The camera zoom and layout refresh run on every detected change, even when the bar is
		// kept.
		CameraGroup.SetOrthographicSize(newRatio.cameraZoom);
		PlaneProj.Instance.Setup();
		PlaneProj.Instance.SetAllPositions();

		GameEventSystem.Events.ratioChanged.Invoke();
	}

}
