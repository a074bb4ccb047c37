/*
 * Data-free behaviour; the mixer reads only this clip's weight.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CinePreventBalloonHidePlayableBehaviour : PlayableBehaviour
{
	public override void OnGraphStart(Playable playable)
	{
	}
}
