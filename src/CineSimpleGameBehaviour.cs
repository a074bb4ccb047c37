/*
 * Per-clip data for a gesture pause: anchor object, gesture prefab, parameters and a played flag.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

[Serializable]
public class CineSimpleGameBehaviour : PlayableBehaviour
{
	public GameObjectByPath		anchorPoint;
	public BaseGesture gesture;
	public GestureParameters gestureParameters;

	[HideInInspector]
	public bool hasBeenPlayed = false;

	public override void OnPlayableCreate(Playable playable)
	{
		// Cleared on creation so a rebuilt graph shows the gesture again.
		hasBeenPlayed = false;
	}
}
