/*
 * Pauses the timeline when a minigame clip's weight passes 0.9 and runs that clip's minigame. It
 * publishes the clip's settings through CineMinigameBaseSettigns.CurrentSettings while the
 * minigame runs. When miniGameFinished fires, it unregisters, resumes the director and clears the
 * shared settings. Each clip's hasBeenPlayed flag stops it from running twice within the graph.
 * Destroying the playable also unregisters and clears the settings, so none are left behind.
 */
using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;

public class CineMinigamePlayableMixerBehaviour : PlayableBehaviour
{
	private PlayableDirector _director;
	public PlayableDirector Director
	{
		get
		{
			// This fallback is used when no director was stored: it logs a warning and keeps the
			// last PlayableDirector found whose time is above zero.
			if (_director == null)
			{
				Debug.LogWarning("_director not set ");
				var playables = Object.FindObjectsOfType<PlayableDirector>();
				foreach (var playable in playables)
				{
					if (playable.time > 0)
						_director = playable;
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
		int inputs = playable.GetInputCount();
		// Only acts in play mode, so editor scrubbing never starts a minigame.
		if (!Application.isPlaying) return;

		for (int i = 0; i < inputs; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<CineMinigamePlayableBehaviour> inputPlayable = (ScriptPlayable<CineMinigamePlayableBehaviour>)playable.GetInput(i);
			CineMinigamePlayableBehaviour input = inputPlayable.GetBehaviour();

			// Use the above variables to process each frame of this playable.
			if (inputWeight > 0.9f && !input.hasBeenPlayed)
			{
				CineMinigameBaseSettigns.CurrentSettings = input.miniGameSettings;
				GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished, this);
				// The graph's resolver is taken as the director that owns it.
				if (_director == null)
					_director = playable.GetGraph().GetResolver() as PlayableDirector;
				Director.Pause();
				input.miniGame.Run(null, false);
				input.hasBeenPlayed = true;
			}
		}
	}

	void OnMinigameFinished(MiniGame arg0)
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		Director.Play();
		CineMinigameBaseSettigns.CurrentSettings = null;
	}

	public override void OnPlayableDestroy(Playable playable)
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		CineMinigameBaseSettigns.CurrentSettings = null;
	}
}
