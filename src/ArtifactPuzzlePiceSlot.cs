/*
 * One entry in the puzzle's queue of pieces. It shows a small preview of its piece and, while at
 * the front of the queue, can be clicked to spawn a draggable piece. UpdatePosition places the
 * slot by its distance from the front, OnMouseDown hands off to ArtifactPuzzle.SpawnPiece and
 * hides the slot, and a piece dropped off target re-enables it through OnPuzzlePieceDropped.
 */
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class ArtifactPuzzlePiceSlot : MonoBehaviour
{
    [SerializeField] GameObject _whiteCircle;

    int _index;
    ArtifactSetup.ArtifactPieceConfig _piece;
    GameObject _spawnPiece;
    bool _isActive;
    MeshRenderer _renderer;
    BoxCollider _collider;
    SpriteRenderer _sprite;

    public void Setup(ArtifactSetup setup, ArtifactSetup.ArtifactPieceConfig piece, int index)
    {
        _piece = piece;
        _index = index;
        _spawnPiece = setup.SpawnPieceWithNormalizedSize(index, "Default");
        _spawnPiece.transform.SetParent(transform);
        // The preview is shown at 0.2 of the slot's scale, centred on it.
        _spawnPiece.transform.localScale = 0.2f * Vector3.one;
        _spawnPiece.transform.localPosition = Vector3.zero;
        _renderer = _spawnPiece.GetComponentInChildren<MeshRenderer>();
        _sprite = transform.GetComponentInChildren<SpriteRenderer>();
        _collider = GetComponent<BoxCollider>();
        // The slot stays unclickable until UpdatePosition makes it the front one.
        _collider.enabled = false;
    }

    public void UpdatePosition(int alreadySpawnedPiecesCount)
    {
        // Draw order is the distance from the front: 0 is the current piece, positive values are
        // still queued, and negative values are already settled. Index 4 with 2 pieces settled
        // gives 2.
        var drawOrder = _index - alreadySpawnedPiecesCount;
        var slotPosition = MiveRix.Singleton<ArtifactPuzzle>.Instance.SlotPositions[Mathf.Max(0, drawOrder)];
        // The front slot is full size and queued slots are 0.7. Settled slots clamp to the front
        // position.
        var scale = Mathf.Max(0, drawOrder) == 0 ? 1f : 0.7f;
        // The first layout places the slot directly; later updates tween over 0.2 s.
        if (alreadySpawnedPiecesCount == 0)
        {
            transform.position = slotPosition;
            transform.localScale = scale.ToVector3();
        }
        else
        {
            transform.DOMove(slotPosition, 0.2f);
            transform.DOScale(scale, 0.2f);
        }

        _isActive = drawOrder == 0;
        _collider.enabled = _isActive;
        _whiteCircle.SetActive(_isActive);
        if (drawOrder < 0)
        {
            // Slots whose piece has settled shrink to zero over 0.1 s.
            transform.DOScale(Vector3.zero, 0.1f);
        }
    }

    public void OnPuzzlePieceDropped()
    {
        _isActive = true;
        _collider.enabled = true;
        _renderer.enabled = true;
        _sprite.DOFade(1f, 0.2f);
    }

    void OnMouseDown()
    {
        // Only the front slot responds, and PickupPiece clears _isActive until the dropped piece
        // hands it back.
        if (_isActive)
        {
            MiveRix.Singleton<ArtifactPuzzle>.Instance.SpawnPiece(_piece, this);
            PickupPiece();
        }
    }

    public void PickupPiece()
    {
        _isActive = false;
        _renderer.enabled = false;
        _collider.enabled = false;
        _sprite.DOFade(0f, 0.2f);
    }
}
