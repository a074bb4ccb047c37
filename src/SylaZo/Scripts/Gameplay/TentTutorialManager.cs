/*
 * Plays the one-time tent intro cutscene, then saves a key so it does not play again. Before
 * playback, RebindTracks binds each timeline track to a scene object found by the name of the
 * track's parent. StartTutorial waits for the director to start, then until the cutscene is
 * skipped, reaches its duration or its time drops back to zero, and then stops it and runs
 * EndTutorial, which restores the camera and shows the map tutorial. The museum tutorial flag is
 * kept in PlayerData as 0 or 1.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Debug = UnityEngine.Debug;

namespace SylaZo.Scripts.Gameplay
{
public class TentTutorialManager : MiveRix.Singleton<TentTutorialManager>
{
    [SerializeField] private PlayableDirector _tentCutscene = default;
    [SerializeField] private ArtifactSetup _museumTutorialAfter = default;

	private Dictionary<string, GameObject> trackBindings;

	private CameraGroup _cameraGroup;
	private CameraGroup CameraGroup
	{
		get
		{
			// Found lazily on first use; if no CameraGroup exists, FindObjectOfType returns null
			// and the GetComponent call throws.
			if (_cameraGroup == null)
			{
				_cameraGroup = FindObjectOfType<CameraGroup>().GetComponent<CameraGroup>();
			}
			return _cameraGroup;
		}
		set { _cameraGroup = value; }
	}
	
	private bool _skipped;

	private void OnEnable()
	{
		GameEventSystem.Events.cinematicSkipped.AddListener(SkipCinematic, this);
	}

	private void SkipCinematic()
	{
		_skipped = true;
	}

	public void PlayTentMuseumTutorial() 
	{
		// Shown only once, and only after the artifact is found.
		if(_museumTutorialAfter.IsFound() && !TentMuseumTutorialPlayed)
		{
			TentScreen.Instance.ShowTutorialMuseum();
			TentMuseumTutorialPlayed = true;
		}
	}
    
	private void EndTutorial(PlayableDirector playableDirector)
	{
		GameEventSystem.Events.introFinished.Invoke();
		MainMenuManager.IsPlayingCutscene = false;
		CameraGroup.ResetBaseOrthographicSizeAndZoom();
		CameraGroup.SetMaskColor(Color.clear);
		PlayerData.SaveObject(TakeOffPlayerData.TentTutorialPlayedKey, true);
		TentScreen.Instance.ShowTutorialMap();
	}

	[Button]
	private void EditorStartTutorial()
	{
		WorldMap_UI.lastSelectedlevel = GameParameters.Instance.TutorialLevel;
		PlayerData.Delete(TakeOffPlayerData.TentTutorialPlayedKey);
		StartCoroutine(StartTutorial());
	}

	public IEnumerator StartTutorial()
	{
		// Only the key's presence is checked, not its value; EditorStartTutorial deletes it so the
		// cutscene can be replayed.
		if (PlayerData.HasKey(TakeOffPlayerData.TentTutorialPlayedKey))
		{
			yield break;
		}
		GameEventSystem.Events.introStarted.Invoke();
		MainMenuManager.IsPlayingCutscene = true;

		RebindTracks();

		_tentCutscene.Play();

		// Waits until time passes 0.01, so the `time > 0f` test below does not end the loop before
		// playback has advanced.
		while (_tentCutscene.time < 0.01)
		{
			yield return null;
		}
		
		// Cleared after playback starts, so a skip raised earlier does not end the new cutscene.
		_skipped = false;
		while (!_skipped && _tentCutscene.time < _tentCutscene.duration && _tentCutscene.time > 0f)
		{
			yield return null;
		}

		BalloonManager.ClearAllBalloons();

		// The 0.2 second pause comes before Stop, leaving a short gap after the balloons are
		// cleared.
		yield return new WaitForSeconds(0.2f);
		_tentCutscene.Stop();
		EndTutorial(_tentCutscene);
	}

	private void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	[Button]
	public void RebindTracks()
	{
		Debug.Log("DirectorContoller.RebindTracks");
		TimelineAsset asset = _tentCutscene.playableAsset as TimelineAsset;
		if (asset == null)
		{
			Debug.Log("Timeline asset is null");
			return;
		}
		// Rebuilt on every call, so only tracks earlier in the same pass that share a parent name
		// reuse a stored object.
		trackBindings = new Dictionary<string, GameObject>();
		foreach (TrackAsset trackAsset in asset.GetOutputTracks())
		{
			if (trackAsset is TimelineMusicTrack)
				continue;
			GameObject param;
			// A stored entry that Unity reports as destroyed triggers a warning and a new lookup.
			if (trackBindings.TryGetValue(trackAsset.parent.name, out param) && !param)
			{
				Debug.LogWarning("Found an old object for " + trackAsset.parent.name + " in dictionnary");
			}

			if (!param)
			{
				Debug.Log(trackAsset.parent.name + " not in dictionnary");
				// GameObject.Find returns active objects only, so an inactive target leaves the
				// track unbound.
				param = GameObject.Find(trackAsset.parent.name);
				if (param && param.name != trackAsset.parent.name)
				{
					Debug.LogError("What ? looking for " + trackAsset.parent.name + " found " + param.name + " UR KIDDIN UNITY ?");
				}
				if (param)
				{
					Debug.Log("Added " + param.HierarchyPath() + " in dictionnary");
					trackBindings.Add(trackAsset.parent.name, param);
				}
			}
			if (!param)
			{
				Debug.LogWarning("Director controller couldn't find an object named '" + trackAsset.parent.name + "'");
				continue;
			}
			// Custom tracks bind themselves, animation tracks get the first Animator in the object
			// or its children, and activation tracks get the object itself; music tracks were
			// skipped above.
			CustomTrack customTrack = trackAsset as CustomTrack;
			if (customTrack)
			{
				customTrack.Bind(param, _tentCutscene);
			}
			else if (trackAsset is AnimationTrack)
			{
				Animator component = param.GetComponentInChildren<Animator>();
				if (!component)
				{
					Debug.LogError("Trying to bind object " + param.name + " without Animator ( from " + trackAsset.parent.name + ")");
				}
				else
				{
					_tentCutscene.SetGenericBinding(trackAsset, component.gameObject);
				}
			}
			else if (trackAsset is ActivationTrack)
			{
				_tentCutscene.SetGenericBinding(trackAsset, param);
			}
			else
			{
				Debug.LogWarning("Couldn't rebind track with name : " + trackAsset.name);
			}
		}
	}
	[CheatFunction(CheatCategory.Global, true)]
	public static void UnlockWorldmapTentButtons() 
	{
		Instance.TentMuseumTutorialPlayed = true;
	}

	public bool TentMuseumTutorialPlayed
	{
		// Stored as 1 or 0; any other saved number, such as 2, reads as false.
		get => PlayerData.LoadInt("TutorialIntro_TentMenuTutorialMuseum", 0) == 1;
		private set => PlayerData.SaveInt("TutorialIntro_TentMenuTutorialMuseum", value ? 1 : 0);
	}
}
}
