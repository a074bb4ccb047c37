/*
 * Asset-menu settings asset that adds an ArtifactSetup and a piece index to the minigame base
 * settings.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class CineArtifactMinigameSettings : CineMinigameBaseSettigns
{
	public ArtifactSetup Artifact;
	public int PieceIndex;
}
