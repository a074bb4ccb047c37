/*
 * Runs the reveal step shown when an artifact piece is found. At start it switches on the simple
 * or complex puzzle layout for the current level's artifact, gathers the active chunks among its
 * children, forces one random chunk to shake and puts the tutorial hint on it. When the base
 * minigame reports a win, the piece is spawned in front of the camera, scaled and turned in with
 * tweens, then spun every frame. The counter and name texts come from cinematic settings when
 * those exist, otherwise from the level schedule and score. An artifact box then shows success and
 * calls the base win when it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactPieceFoundMinigame : THMinigame<ArtifactPieceFoundMinigamePreset>
{
    [SerializeField]
    private float _artifactAnimationDuration = 1.0f;
    [SerializeField]
    private float _pieceRotationSpeed = 20;
    [SerializeField]
    private float _artifactPieceSize = 0.4f;

    [SerializeField, Required]
    private CanvasGroup _winCanvasGroup = null;
    [SerializeField, Required]
    private TextMeshProUGUI _pieceCountText;
    [SerializeField, Required]
    private TextMeshProUGUI _artifactNameText;
    [SerializeField, Required]
    private ArtifactMinigameBox _artifactBoxPrefab;
    [SerializeField]
    private float _showUIDelay = 0.5f;
    
    [SerializeField] private AnimationCurve _horizontalMovementCurve;
    [SerializeField] private AnimationCurve _verticalMovementCurve;
    [SerializeField] private float _fallDuration = 0.6f;
    
    [SerializeField] private ParticleSystem _breakStoneParticle;
    [SerializeField] private GameObject _simplePuzzle;
    [SerializeField] private GameObject _complexPuzzle;
    [NonSerialized]
    public List<ArtifactFoundChunk> AllChunks;
    private ParticleSystem _transitionParticleInstance;
    private GameObject _piece;
    [SerializeField] private SFX _breakStoneSfx;
    [SerializeField] private SFX _foundArtifactSfx;
    private int _pieceIndex;

    /// <summary>
    /// True once no chunk is left Idle, so every chunk is shaking or falling; with an empty list
    /// TrueForAll returns true.
    /// </summary>
    public bool AllShakingOrFalling => AllChunks.TrueForAll(chunk => chunk.State != ArtifactFoundChunk.ChunkState.Idle);
    public float FallDuration => _fallDuration;
    public AnimationCurve HorizontalMovementCurve => _horizontalMovementCurve;
    public override bool IsInfinite => true;
    public AnimationCurve VerticalMovementCurve => _verticalMovementCurve;
    public ParticleSystem BreakStoneParticle => _breakStoneParticle;
    public SFX BreakStoneSfx => _breakStoneSfx;

    #region Unity Messages
    
    private void yo()
    {
        StartCoroutine(RotatePiece());
    }
    
    /// <summary>
    /// The reveal plays first; base.WinGame is reached only later, as the callback handed to the
    /// artifact box in ShowPiece.
    /// </summary>
    protected override void WinGame()
    {
        ShowPiece();
    }
    
    protected override IEnumerator StartMinigame()
    {
        _winCanvasGroup.gameObject.SetActive(false);
        
        yield return null;
        LevelPrefabs levelInfo = LevelScheduler.Instance.CurrentLevel;
        bool isCurrentPuzzleStandardSize = levelInfo.Artifact.ArtifactPuzzleComplexity == ArtifactPuzzleComplexity.Simple;
        _simplePuzzle.SetActive(isCurrentPuzzleStandardSize);
        _complexPuzzle.SetActive(!isCurrentPuzzleStandardSize);
        
        // Collected after the layout toggle, so only chunks of the active puzzle pass the
        // isActiveAndEnabled filter; the random starting chunk is drawn from this list.
        AllChunks = GetComponentsInChildren<ArtifactFoundChunk>().Where(chunk => chunk.isActiveAndEnabled).ToList();
        
        var startingChunk = UnityUtils.GetRandomElement(AllChunks);
        startingChunk.ForceShake();
        
        TutorialAnimation.transform.position = startingChunk.Bounds.center;
    }
    #endregion
    #region Methodes

    private void ShowPiece()
    {
        CineArtifactMinigameSettings artifactBaseSettings = CineMinigameBaseSettigns.CurrentSettings as CineArtifactMinigameSettings;
        int index;
        ArtifactSetup artifact;
        // Cinematic settings, when set, supply the piece index directly; otherwise it is pieces
        // found plus preassembled pieces, e.g. 2 found and 1 preassembled gives index 3, the
        // fourth piece.
        if (artifactBaseSettings != null)
        {
            index = artifactBaseSettings.PieceIndex;
            artifact = artifactBaseSettings.Artifact;

            // Shown one-based: PieceIndex 0 of a 5-piece artifact reads 1/5.
            _pieceCountText.text = $"{1 + index}/{artifact.Pieces.Count}";
        }
        else
        {
            artifact = LevelScheduler.Instance.CurrentLevel.Artifact;
            index = ScoreSystem.Instance.ArtifactPiecesFound + artifact.PreassembledArtifactPieces;
        }
        
        if(artifact == null)
            throw new NullReferenceException();
		
        // Keeps the index inside the piece list, e.g. index 7 with 5 pieces becomes 4.
        index = Mathf.Clamp(index, 0, artifact.Pieces.Count-1);
        _piece = artifact.SpawnPieceWithNormalizedSize(index, "Minigame");
        _piece.transform.SetParent(transform);
        _piece.transform.position = Vector3.forward * -3 + Vector3.down * 0.06f;
        // Starts at zero scale and turned 180 degrees about Y, so the two tweens below grow it to
        // _artifactPieceSize and turn it face-on over the same duration.
        _piece.transform.localScale = Vector3.zero;
        _piece.transform.localEulerAngles = new Vector3(0,180,0);
		
        
        _piece.transform.DOScale(_artifactPieceSize, _artifactAnimationDuration);
        // The endless spin starts only after the turn-in tween finishes, so the two rotations do
        // not overlap.
        _piece.transform.DOLocalRotate(new Vector3(0,0,0), _artifactAnimationDuration)
            .OnComplete(() =>
            {
                StartCoroutine(RotatePiece());
                
            });
        _artifactNameText.text = artifact.DisplayName;
		
        if (artifactBaseSettings == null)
        {
            // Outside cinematics the counter includes the piece found now: 2 found, 1 preassembled
            // and 4 to find shows 4/5; the found event is raised only on this path.
            _pieceCountText.text = $"{ScoreSystem.Instance.ArtifactPiecesFound + 1 + artifact.PreassembledArtifactPieces}/{LevelScheduler.Instance.CurrentLevel.digFindConfig.ArtifactPiecesToFind + artifact.PreassembledArtifactPieces}";
            GameEventSystem.Events.digObjectFound.Invoke(new DigFindEventData(LevelBalancing.DigFindType.Artifact, 0));
        }
		
		
        _winCanvasGroup.gameObject.SetActive(true);

        // The minigame finishes only when the box calls base.WinGame after its success display.
        Instantiate(_artifactBoxPrefab, transform).ShowSuccess(base.WinGame, _piece.transform, false);
        SFXSingletonPlayer.StaticPlay(_foundArtifactSfx, GameParameters.Instance.miniGameAMG);
    }
    
    private IEnumerator RotatePiece()
    {
        // Turns about Y at _pieceRotationSpeed degrees per second in the negative direction until
        // the piece reference is null.
        while (_piece != null)
        {
            _piece.transform.Rotate(Vector3.up,Time.deltaTime * -_pieceRotationSpeed);
            yield return null;
        }
    }
    

    
    #endregion
    
}
