/*
 * Per-clip shake data: the parameters to start the shake with and whether the 3D shaker is used.
 */
using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;

[System.Serializable]
public class CineCameraShakerBehaviour : PlayableBehaviour
{
	public ShakeParameters ShakeParameters;
	public bool shake3D = false;

	public override void OnGraphStart(Playable playable)
	{
	}
}
