/*
 * Holds the asset references of one artifact. ArtifactSetup loads it from Resources by its own
 * asset name and forwards each property, so the two assets must share a name.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.Serialization;

public class ArtifactSetupDataContainer : ScriptableObject
{
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name when the asset loads.
    /// </summary>
    [FormerlySerializedAs("_mapArtifact")]
    [SerializeField]
    [Required]
    private ArtifactMap artifactMap;

    [SerializeField, TableList]
    private List<ArtifactSetup.ArtifactPieceConfig> _pieces;

    [SerializeField]
    [Required]
    private Material _pieceMaterial;

    [SerializeField]
    [Required]
    private Mesh _wholeMesh;

    [SerializeField]
    private UIArtifactPieceCollection _uiArtifactPieceCollection;
    
    [SerializeField, Required]
    private Sprite _previewImage;
    
    public ArtifactMap Artifact => artifactMap;
    public UIArtifactPieceCollection ArtifactPieceCollection => _uiArtifactPieceCollection;
    public Material PieceMaterial => _pieceMaterial;
    public List<ArtifactSetup.ArtifactPieceConfig> Pieces => _pieces;
    public Sprite PreviewImage => _previewImage;
    public Mesh WholeMesh => _wholeMesh;
}
