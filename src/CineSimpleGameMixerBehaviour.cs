/*
 * Pauses a cinematic until the player completes a gesture. In play mode, each frame, the first
 * time a gesture clip's weight exceeds 0.9 the mixer pauses the director. It then pops the gesture
 * window at the anchor's screen position, initialises it and subscribes to onGestureComplete,
 * which resumes the director. Skipping a cinematic, finishing an intro or outro, or destroying the
 * playable destroys any gesture still on screen.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;


public class CineSimpleGameMixerBehaviour : PlayableBehaviour
{
	private	BaseGesture	currentGesture;
	private PlayableDirector _director;
	public PlayableDirector Director
	{
		get
		{
			// Fallback when no director was stored: scans the scene and keeps the last director
			// found whose time is past zero.
			if (_director == null)
			{
				Debug.LogWarning("_director not set ");
				foreach (PlayableDirector dir in GameObject.FindObjectsOfType<PlayableDirector>())
				{
					if (dir.time > 0)
					{
						_director = dir;
					}
				}
			}
			return _director;
		}
		set
		{
			_director = value;
		}
	}

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputCount = playable.GetInputCount ();
		
		if (Application.isPlaying)
		{
			for (int i = 0; i < inputCount; i++)
			{
				float inputWeight = playable.GetInputWeight(i);
				ScriptPlayable<CineSimpleGameBehaviour> inputPlayable = (ScriptPlayable<CineSimpleGameBehaviour>)playable.GetInput(i);
				CineSimpleGameBehaviour input = inputPlayable.GetBehaviour ();
				if (inputWeight > .9f && !input.hasBeenPlayed)
				{
					// The graph's resolver is tried first because it is usually the director
					// playing this timeline; otherwise the Director getter's scene search runs.
					if (_director == null)
						_director = playable.GetGraph().GetResolver() as PlayableDirector;
					Director.Pause();
					currentGesture = PopupManager.PopWindow(input.gesture);
					// The anchor's world position is projected to screen pixels through the main
					// camera, so the popup sits over the anchor on screen.
					currentGesture.transform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, input.anchorPoint.Get().transform.position);
					currentGesture.InitWithParams(input.gestureParameters, null);
					currentGesture.onGestureComplete += OnGestureComplete;
					input.hasBeenPlayed = true;
				}
			}
		}
	}

	public void OnGestureComplete()
	{
		Director.Play();
		// Unsubscribed so a later completion of the same gesture does not resume the director
		// again.
		currentGesture.onGestureComplete -= OnGestureComplete;
		currentGesture = null;
	}
	
	public override void OnPlayableCreate(Playable playable)
	{
		base.OnPlayableCreate(playable);
		GameEventSystem.Events.cinematicSkipped.AddListener(Reset, this);
		GameEventSystem.Events.introFinished.AddListener(Reset, this);
		GameEventSystem.Events.outroFinished.AddListener(Reset, this);
	}

	public override void OnPlayableDestroy(Playable playable)
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		Reset();
	}

	void Reset()
	{
		// For fast forward and skips
		if (currentGesture)
		{
			UnityEngine.Object.Destroy(currentGesture.gameObject);
		}
	}
}
