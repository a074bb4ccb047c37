/*
 * Describes one artifact. Its localized texts and flags live in this asset, while its map, piece
 * meshes, material and images are loaded by name from a matching ArtifactSetupDataContainer under
 * Resources "ArtifactData/". Found and seen state is stored in PlayerData, and pieces can be
 * spawned scaled to unit size.
 */
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// ScriptableObject for handling different artifacts, holds references for pieces, meshes and map object.
/// </summary>

[CreateAssetMenu]
public class ArtifactSetup : ScriptableObject, IMuseumObject
{
    #region Fields
    
    [SerializeField]
    [FormerlySerializedAs("_displayName")]
    [Required]
    [ELRENOR.LocalizedText] private string _artifactName;
    
    [SerializeField]
    [ELRENOR.LocalizedText, Required]
    private string _artifactDescription;

    [SerializeField]
    [ELRENOR.LocalizedText, Required]
    private string _dynastyName;

    [SerializeField]
    private bool _isTutorialArtifact;
    
    /// <summary>
    /// Limited in the inspector to between 0 and the number of pieces in the data container.
    /// </summary>
    [SerializeField]
    [PropertyRange(0, nameof(ArtifactPieceAmount))]
    private int _preassembledArtifactPieces;

    #endregion
    
    [System.Serializable]
    public class ArtifactPieceConfig
    {
        [SerializeField, TableColumnWidth(100), PreviewField(100f, ObjectFieldAlignment.Center)]
        private Mesh _mesh;

        /// <summary>
        /// Degrees, limited to 0 to 360 in the inspector.
        /// </summary>
        [SerializeField, PropertyRange(0, 360)]
        private float _pieceRotation;
        
        public Mesh Mesh => _mesh;
        public float PieceRotation => _pieceRotation;
    }
    
    #region Inspector Fields

    [SerializeField] 
    private ArtifactPuzzleComplexity _artifactPuzzleComplexity = ArtifactPuzzleComplexity.Complex;
    #endregion

    [CheatFunction(CheatCategory.Data)]
    private static void UnlockAllArtifacts()
    {
        // Cheat that marks every artifact listed in GameParameters as found.
        foreach (var artifactSetup in ScriptableObjectSingleton<GameParameters>.Instance.AllArtifacts)
        {
            artifactSetup.SaveFound();
        }
    }

    #region Read Only Properties
    
    /// <summary>
    /// Calls Resources.Load on every access, and each property below goes through it, so a
    /// container with the same asset name must exist.
    /// </summary>
    private ArtifactSetupDataContainer DataContainer => Resources.Load<ArtifactSetupDataContainer>("ArtifactData/" + name);
    public ArtifactMap ArtifactMap => DataContainer.Artifact;
    public int ArtifactPieceAmount => Pieces.Count;
    public ArtifactPuzzleComplexity ArtifactPuzzleComplexity => _artifactPuzzleComplexity;
    /// <summary>
    /// Constant, so every artifact allows the puzzle.
    /// </summary>
    public bool CanDoPuzzle => true;
    public bool IsTutorialArtifact => _isTutorialArtifact;
    public Material PieceMaterial => DataContainer.PieceMaterial;
    public List<ArtifactPieceConfig> Pieces => DataContainer.Pieces;
    public int PreassembledArtifactPieces => _preassembledArtifactPieces; 
    public Sprite PreviewImage => DataContainer.PreviewImage;
    public UIArtifactPieceCollection UIArtifactPieceCollectionPrefab => DataContainer.ArtifactPieceCollection;
    public Mesh WholeMesh => DataContainer.WholeMesh;

    #endregion
    
    /// <summary>
    /// Returns a new parent object with the piece mesh as its child. The child is scaled so its
    /// largest bounds side is 1 and offset so its bounds center sits at the parent origin. Example:
    /// size (2, 4, 1) and center (0, 2, 0) give scale 0.25 and local position (0, -0.5, 0).
    /// </summary>
    public GameObject SpawnPieceWithNormalizedSize(int pieceIndex, string layerName = nameof(Layer.Minigame))
    {
        var config = DataContainer.Pieces[pieceIndex];
        var obj = new GameObject($"ArtifactPiece{config.Mesh.name}");
        obj.AddComponent<MeshRenderer>().sharedMaterial = DataContainer.PieceMaterial;
        obj.AddComponent<MeshFilter>().sharedMesh = config.Mesh;
        var meshBounds = config.Mesh.bounds;
        var parrent = new GameObject($"{obj.name}Parrent");
        obj.transform.SetParent(parrent.transform);
        float scale = 1 / Mathf.Max(meshBounds.size.z, meshBounds.size.x, meshBounds.size.y);
        obj.transform.localScale = Vector3.one * scale;
        obj.transform.localPosition -= meshBounds.center * scale;
        obj.SetLayer(layerName, true);
        return parrent;
    }

    public void SaveFound()
    {
        // Found is stored per asset name; the second key is one shared flag for any newly found
        // artifact.
        PlayerData.SaveInt($"ArtifactFound_{name}", 1);
        PlayerData.SaveInt($"NewArtifactFound", 1);
    }

    public bool IsFound()
    {
        return PlayerData.LoadInt($"ArtifactFound_{name}") == 1;
    }

    /// <summary>
    /// Seen state is keyed by index, not by artifact name, so the caller's index decides which
    /// entry is read.
    /// </summary>
    public bool IsNew(int index) => PlayerData.LoadInt($"NewArtifactFoundSeen_{index}") == 0;

    public string Description => global::ELRENOR.Localization.Localize(_artifactDescription);
    public string DisplayName => global::ELRENOR.Localization.Localize(_artifactName);
    public string DynastyName => global::ELRENOR.Localization.Localize(_dynastyName);
    public GameObject NewHighlight { get; set; }
    
    /// <summary>
    /// Acts only the first time for an index: it raises the seen event, hides NewHighlight (which
    /// must be assigned) and stores the seen flag.
    /// </summary>
    public void MarkSeen(int index)
    {
        if (!IsNew(index))
        {
            return;
        }
        
        GameEventSystem.Events.onArtifactSeen.Invoke(this);
        NewHighlight.SetActive(false);
        PlayerData.SaveInt($"NewArtifactFoundSeen_{index}", 1);
    }
}
