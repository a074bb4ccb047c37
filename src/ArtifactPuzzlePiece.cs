/*
 * A mouse-dragged puzzle piece. While the button is held, it follows the cursor on the z = 0 plane
 * and is pulled toward its parent's origin. On release it either settles there or is destroyed,
 * returning control to its slot. Setup assigns the mesh, material, slot and the piece's yaw;
 * SettlePiece marks the piece done and reports to ArtifactPuzzle.
 */
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
public class ArtifactPuzzlePiece : MonoBehaviour
{
    /// <summary>
    /// Maps distance from the target to pull strength: 1 at distance 0, falling to 0 at 0.2.
    /// </summary>
    [SerializeField] AnimationCurve _magnetismCurve =
        new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.2f, 0));

    [SerializeField] [Required] MeshRenderer _renderer;
    [SerializeField] [Required] MeshFilter _filter;

    ArtifactSetup _setup;
    ArtifactSetup.ArtifactPieceConfig _piece;
    ArtifactPuzzlePiceSlot _slot;
    public bool IsDone { get; private set; }

    void Update()
    {
        if (!IsDone)
        {
            if (Input.GetMouseButton(0))
            {
                // The negated camera z is used as depth, putting the cursor point on world z = 0
                // for a camera behind the puzzle at negative z.
                transform.position =
                    MiveRix.Singleton<ArtifactPuzzle>.Instance.Camera.ScreenToWorldPoint(
                        UnityUtils.WithZ(Input.mousePosition,
                            -MiveRix.Singleton<ArtifactPuzzle>.Instance.Camera.transform.position.z));
                // Offsetting by the mesh bounds centre makes the cursor hold the mesh's middle
                // rather than its pivot.
                transform.position -= transform.TransformDirection(_filter.sharedMesh.bounds.center);
                transform.position = transform.position.WithZ(0);
                var localPositionMagnitude = transform.localPosition.magnitude;
                // The curve value is the lerp factor, so the pull toward the target grows as the
                // piece gets closer to it.
                transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero,
                    _magnetismCurve.Evaluate(localPositionMagnitude));
            }
            else
            {
                // Released within SnapDistance of the parent's origin, the piece settles and stops
                // being dragged.
                if (transform.localPosition.magnitude < MiveRix.Singleton<ArtifactPuzzle>.Instance.SnapDistance &&
                    !Input.GetMouseButton(0))
                {
                    SettlePiece();
                    return;
                }

                // Otherwise the slot becomes clickable again and this piece is removed, so the
                // player must pick it up anew.
                _slot.OnPuzzlePieceDropped();
                Destroy(gameObject);
            }
        }
    }

    public void SettlePiece()
    {
        IsDone = true;
        transform.localPosition = Vector3.zero;
        MiveRix.Singleton<ArtifactPuzzle>.Instance.OnPieceSettled(this);
    }

    public void Setup(ArtifactSetup setup, ArtifactSetup.ArtifactPieceConfig piece,
        ArtifactPuzzlePiceSlot artifactPuzzlePiceSlot)
    {
        _slot = artifactPuzzlePiceSlot;
        IsDone = false;
        gameObject.SetActive(true);
        _setup = setup;
        _piece = piece;
        _renderer.sharedMaterial = setup.PieceMaterial;
        _filter.sharedMesh = piece.Mesh;
        transform.eulerAngles = Vector3.up * piece.PieceRotation;
    }
}
