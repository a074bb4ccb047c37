/*
 * Data-free behaviour; the clip only marks when customers get disabled.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class DisableAllCustomersPlayableBehaviour : PlayableBehaviour
{
	public override void OnGraphStart(Playable playable)
	{
	}
}
