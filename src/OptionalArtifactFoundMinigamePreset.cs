/*
 * Preset that exposes an inspector-assigned ArtifactSetup.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class OptionalArtifactFoundMinigamePreset : MiniGamePreset
{
    [SerializeField]
    private ArtifactSetup _artifactSetup;

    public ArtifactSetup Artifact => _artifactSetup;

}
