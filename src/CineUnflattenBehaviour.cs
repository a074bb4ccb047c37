/*
 * Per-clip settings read by the unflatten mixer: auto blink, unflatten, outline material and 3D
 * shadow use.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

[Serializable]
public class CineUnflattenBehaviour : PlayableBehaviour
{
	public	bool placeHolderAutoBlink = false;
	public	bool isUnflatten;
	public	Material characterMaterial = null;
	public	bool use3DShadow;

	public override void OnGraphStart(Playable playable)
	{
	}
}
