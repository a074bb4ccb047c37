/*
 * Drives the artifact assembly puzzle. Setup lays out one slot per artifact piece, optionally
 * pre-settles the first pieces, and turns the shape hint to the first piece's rotation. Slots
 * spawn draggable pieces through SpawnPiece, and pieces report back through OnPieceSettled, which
 * parents them to the hint, turns the hint to the next piece and advances every slot. Update
 * triggers completion once the settled count equals the piece count. PuzzleComplete saves
 * progress, destroys pieces and slots, hides the puzzle, spawns the finished artifact on the map
 * and raises the completion event after a delay.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class ArtifactPuzzle : MiveRix.Singleton<ArtifactPuzzle>
{
    [SerializeField] [Required] MeshFilter _shapeHint;
    [SerializeField] AnimationCurve _turnEasing = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] [Required] ArtifactPuzzlePiceSlot _artifactSlotPrefab;
    [SerializeField] [Required] ArtifactPuzzlePiece _artifactPiecePrefab;
    [SerializeField] [Required] Transform _firstSlotPosition;
    [SerializeField] [Required] Transform[] _slotPositionTransforms;
    [SerializeField] [Required] Camera _camera;
    [SerializeField] float _snapDistance = 0.05f;
    [SerializeField] float _turnSpeed;
    [SerializeField] [Required] GameObject _closeScreenButton;
    /// <summary>
    /// World positions of the slot queue, indexed by draw order. Each Setup rebuilds them, and
    /// every slot reads them in UpdatePosition.
    /// </summary>
    [HideInInspector] public List<Vector3> SlotPositions;

    ArtifactSetup _artifact;
    List<ArtifactPuzzlePiceSlot> _slots;
    /// <summary>
    /// Latch that makes the win sequence run only once per Setup.
    /// </summary>
    bool _triggeredWin;
    List<ArtifactPuzzlePiece> _settledPieces = new List<ArtifactPuzzlePiece>();
    public Camera Camera => _camera;
    public float SnapDistance => _snapDistance;
    public AnimationCurve TurnEasing => _turnEasing;

    void Update()
    {
        if (_settledPieces.Count == _artifact.Pieces.Count && !_triggeredWin)
        {
            _triggeredWin = true;
            ArtifactMapManager.Instance.MoveCameraToOriginalPosition(_turnSpeed);
            // PuzzleComplete runs 0.1 s after the camera starts returning to its original
            // position.
            this.DelayExec(0.1f, () => { PuzzleComplete(); });
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Awake deactivates the object, so Update does not run until Setup reactivates it, and by
        // then _artifact is assigned.
        gameObject.SetActive(false);
    }

    public bool NeedPuzzle(ArtifactSetup artifactSetup)
    {
        if (!artifactSetup.CanDoPuzzle)
        {
            return false;
        }

        // This per-artifact save key marks the puzzle as solved; PuzzleComplete writes it.
        if (PlayerData.HasKey("ArtifactPuzzleDone_" + artifactSetup.name))
        {
            return false;
        }

        return true;
    }

    public void Setup(ArtifactSetup artifactSetup)
    {
        _closeScreenButton.SetActive(false);
        _settledPieces = new List<ArtifactPuzzlePiece>();
        gameObject.SetActive(true);
        _artifact = artifactSetup;
        _shapeHint.gameObject.SetActive(true);
        _shapeHint.sharedMesh = _artifact.WholeMesh;
        _triggeredWin = false;
        SlotPositions = new List<Vector3>();
        _slots = new List<ArtifactPuzzlePiceSlot>();
        for (var i = 0; i < artifactSetup.Pieces.Count; i++)
        {
            // Pieces beyond the configured transforms reuse the last one. With 3 transforms,
            // pieces 2, 3 and 4 all use index 2.
            SlotPositions.Add(_slotPositionTransforms[Mathf.Min(i, _slotPositionTransforms.Length - 1)].transform
                .position);
            // The spawn point steps 0.2 units right per index, but UpdatePosition(0) below
            // immediately moves the slot to its queue position.
            var slot = Instantiate(_artifactSlotPrefab, _firstSlotPosition.position + Vector3.right * 0.2f * i,
                Quaternion.identity, transform);
            slot.Setup(artifactSetup, artifactSetup.Pieces[i], i);
            _slots.Add(slot);
            slot.UpdatePosition(0);
        }

        // Zero duration sets the hint to the first piece's rotation without any visible turn.
        _shapeHint.transform.DOLocalRotate(Vector3.up * _artifact.Pieces[0].PieceRotation, 0f);

        // Preassembled pieces settle at once in index order, and each one goes through
        // OnPieceSettled. Their count must not exceed the number of pieces, or _slots[i] is out of
        // range.
        if (_artifact.PreassembledArtifactPieces > 0)
        {
            for (var i = 0; i < _artifact.PreassembledArtifactPieces; i++)
            {
                var piece = Instantiate(_artifactPiecePrefab);
                piece.Setup(_artifact, _artifact.Pieces[i], _slots[i]);
                piece.SettlePiece();
                // Hides and disables the slot whose piece is already placed.
                _slots[i].PickupPiece();
            }
        }
    }

    public void OnPieceSettled(ArtifactPuzzlePiece piece)
    {
        _settledPieces.Add(piece);
        piece.transform.SetParent(_shapeHint.transform);
        // Turns the hint to the next unsettled piece. After 2 of 5 pieces it turns to Pieces[2].
        // This is skipped after the last piece.
        if (_settledPieces.Count < _artifact.Pieces.Count)
        {
            _shapeHint.transform.DOLocalRotate(Vector3.up * _artifact.Pieces[_settledPieces.Count].PieceRotation,
                    _turnSpeed)
                .SetEase(TurnEasing);
        }

        // The null check skips slots that Unity has already destroyed.
        foreach (var slot in _slots)
        {
            if (slot != null)
            {
                slot.UpdatePosition(_settledPieces.Count);
            }
        }

        // Reset after reparenting, so the piece sits exactly on the hint and inherits its
        // rotation.
        var artifactPuzzlePiece = piece.transform;
        artifactPuzzlePiece.localScale = Vector3.one;
        artifactPuzzlePiece.localRotation = Quaternion.identity;
        artifactPuzzlePiece.localPosition = Vector3.zero;
    }

    public void SpawnPiece(ArtifactSetup.ArtifactPieceConfig piece, ArtifactPuzzlePiceSlot artifactPuzzlePiceSlot)
    {
        var spawnPiece = Instantiate(_artifactPiecePrefab);
        spawnPiece.Setup(_artifact, piece, artifactPuzzlePiceSlot);
        // Parenting to the puzzle makes the piece's localPosition relative to this object, and the
        // piece uses that for its magnetism and snapping.
        spawnPiece.transform.SetParent(transform);
    }

    void PuzzleComplete()
    {
        _closeScreenButton.SetActive(true);
        _artifact.SaveFound();
        // Once this key is saved, NeedPuzzle returns false for this artifact.
        PlayerData.SaveInt("ArtifactPuzzleDone_" + _artifact.name, 1);
        foreach (var artifactPuzzlePiece in _settledPieces)
        {
            if (artifactPuzzlePiece != null)
            {
                Destroy(artifactPuzzlePiece.gameObject);
            }
        }

        foreach (var artifactPuzzleSlot in _slots)
        {
            if (artifactPuzzleSlot != null)
            {
                Destroy(artifactPuzzleSlot.gameObject);
            }
        }

        gameObject.SetActive(false);
        // Passes the hint's final yaw, so the spawned artifact keeps the orientation it was
        // assembled in.
        ArtifactMapManager.Instance.SpawnArtifact(_artifact, _shapeHint.transform.localRotation.eulerAngles.y, false);
        this.DelayExec(_afterPuzzleDelay, () => { GameEventSystem.Events.artifactPuzzleComplete.Invoke(_artifact); });
    }

    [SerializeField] float _afterPuzzleDelay;
}
