/*
 * One cuttable stalk. While the mouse is held, it checks whether the swipe from the press point to
 * the cursor crosses its mesh bounds. On the first hit it masks the mesh at the cursor height and
 * grades the cut against the plant's good area. It then plays success or fail animations and marks
 * itself done. A bad cut also costs time in CutRiceMinigame.
 */
using MiveRix;
using UnityEngine;

public class RicePlantBranch : MonoBehaviour
{
    [SerializeField] private float _secondPartFalldownDelay = 0.2f;

    private Animator[] _animator;
    private SkinnedMeshRenderer[] _renderers;

    private RicePlant _ricePlant;

    private Vector3? _cutStartPosition;
    private readonly int _propertyToID = Shader.PropertyToID("_CutMask_ST");

    private void Awake()
    {
        _ricePlant = GetComponentInParent<RicePlant>();
        _renderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _animator = GetComponentsInChildren<Animator>();
    }

    public bool IsDone { get; private set; }
    public RicePlantResult Result { get; private set; }


    private void Update()
    {
        if (IsDone)
        {
            return;
        }

        var mousePositionWorldSpace = _ricePlant.Owner.MouseWorldSpacePosition;

        if (Input.GetMouseButtonDown(0))
        {
            _cutStartPosition = mousePositionWorldSpace;
        }

        if (Input.GetMouseButtonUp(0))
        {
            //olso cancel cut
            _cutStartPosition = null;
        }

        if (_cutStartPosition != null)
        {
            var bounds = _renderers[0].bounds;

            // Depth is made effectively unlimited, so only x and y decide a hit.
            bounds.extents = bounds.extents.WithZ(100);

            if (CheckCut(bounds, mousePositionWorldSpace, _cutStartPosition.Value))
            {
                DoCut(mousePositionWorldSpace.y, _cutStartPosition.Value.y);
            }
        }
    }

    public void CancelCut()
    {
        _cutStartPosition = null;
    }

    /// <summary>
    /// Passes in two cases. Either end lies over the bounds and the swipe's x range spans a box a
    /// quarter of the extents wide, or the cursor itself lies inside the half-width bounds. With
    /// center x 0 and extent 0.4, a swipe from -0.2 to 0.3 covers -0.1..0.1 and passes.
    /// </summary>
    private bool CheckCut(Bounds bounds, Vector3 a, Vector3 b)
    {
        //check from start to end pos
        if (bounds.Contains(a.WithX(bounds.center.x)) && a.y > bounds.min.y ||
            bounds.Contains(b.WithX(bounds.center.x)) && b.y > bounds.min.y)
        {
            var extents = bounds;
            extents.extents *= 0.25f;

            var min = Mathf.Min(a.x, b.x);
            var max = Mathf.Max(a.x, b.x);

            if (extents.min.x > min && extents.max.x < max)
            {
                return true;
            }
        }

        //check only on end pos
        var endBounds = bounds;
        endBounds.extents = new Vector3(endBounds.extents.x * 0.5f, endBounds.extents.y, endBounds.extents.z);
        if (endBounds.Contains(a) && a.y > endBounds.min.y)
        {
            return true;
        }

        return false;
    }

    private void DoCut(float cutHeight, float lastMouseDownPointHeight)
    {
        // Heights become relative to the branch's position before being compared or mapped to the
        // mask.
        cutHeight -= transform.position.y;
        lastMouseDownPointHeight -= transform.position.y;

        var block = new MaterialPropertyBlock();
        // Equals 0.5 - cutHeight / height, so a 2-unit mesh cut 0.4 above the origin gives 0.3 as
        // the mask's y offset.
        var y = 1 - cutHeight / _renderers[0].bounds.size.y - 0.5f;
        block.SetVector(_propertyToID, new Vector4(1, 1, 0, y));


        foreach (var renderer in _renderers)
        {
            renderer.enabled = true;
            renderer.SetPropertyBlock(block);
        }

        if (cutHeight < _ricePlant.GoodArea.max)
        {
            Result = RicePlantResult.Perfect;
        }
        else
        {
            Result = RicePlantResult.Bad;
        }

        if (Result != RicePlantResult.Bad)
        {
            _animator[0].SetTrigger("Success");
        }
        else
        {
            _animator[0].SetTrigger("Fail");

            // The second animator falls after a short delay.
            this.DelayExec(_secondPartFalldownDelay, () => { _animator[1].SetTrigger("Fail"); }, false, true);

            if (_ricePlant.Owner is CutRiceMinigame)
            {
                ((CutRiceMinigame) _ricePlant.Owner).CutFailed();
            }
        }

        _ricePlant.HideUI();

        // Must be set before asking the plant, since the plant checks every branch including this
        // one.
        IsDone = true;
        if (_ricePlant.IsDone)
        {
            _ricePlant.TutorialDone();
        }
    }

    /// <summary>
    /// Only two grades exist, stored as 0 and 2.
    /// </summary>
    public enum RicePlantResult
    {
        Bad = 0,
        Perfect = 2
    }
}
