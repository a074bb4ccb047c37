/*
 * Holds the inspector data for the artifact piece minigame: tap stages, four by default, and the
 * artifact setup it uses.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class ArtifactPieceFoundMinigamePreset : MiniGamePreset {
	
	[SerializeField][TableList(AlwaysExpanded = true)] private Stage[] _stage = new Stage[]
	{
		new Stage(), new Stage(), new Stage(), new Stage()
	};
	
	[SerializeField] private ArtifactSetup _artifactSetup;

	public ArtifactSetup Artifact => _artifactSetup;
	public Stage[] Stage => _stage;
}
