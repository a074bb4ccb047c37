/*
 * Keeps a square R8 dig mask in two render textures that take turns. Each dig blits the current
 * mask through a circle-stamping material into the other texture and then swaps their roles, so
 * stamps build up over time. Drags are split into steps of at most MaxCircleMoveDelta, which keeps
 * fast strokes continuous. Update forgets the last point when the mouse button is up, so a new
 * press does not join onto the old stroke.
 */
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.Rendering;

public class DigGroundHandler : MonoBehaviour
{
    /// <summary>
    /// Step length between stamps: a drag from x 0 to 0.2 stamps at 0.05, 0.1, 0.15 and 0.2.
    /// </summary>
    private const float MaxCircleMoveDelta = 0.05f;

    [SerializeField] private int _maskResolution = 128;

    [SerializeField]
    [Required]
    private MeshRenderer _groundRenderer;

    [SerializeField]
    private Shader _digMaterialShader;

    RenderTexture _groundMaskA;

    RenderTexture _groundMaskB;
    public RenderTexture BackBuffer => _buffersFlipped ? _groundMaskA : _groundMaskB;
    public RenderTexture FrontBuffer => _buffersFlipped ? _groundMaskB : _groundMaskA;

    private bool _buffersFlipped;

    private Material _digMaterial;

    public Vector3? LastPosition => _lastPosition;

    private Vector3? _lastPosition;

    private void Awake()
    {
        SetupRendering();
    }

    private void OnDestroy()
    {
        Destroy(_digMaterial);

        Destroy(_groundMaskA);
        Destroy(_groundMaskB);
    }

    private void Update()
    {
        if (!Input.GetMouseButton(0))
        {
            _lastPosition = null;
        }
    }

    public void DigAtPosition(Vector3 position, float radius)
    {
        
        // A point outside the ±0.5 square is ignored and leaves _lastPosition unchanged.
        if (Mathf.Abs(position.x) > 0.5f || Mathf.Abs(position.y) > 0.5f)
        {
            
            return;
        }
        
        if (LastPosition != null)
        {
            // MoveTowards reaches the target exactly on its last step, so this loop always ends.
            while (LastPosition != position)
            {
                _lastPosition = Vector3.MoveTowards(LastPosition.Value, position, MaxCircleMoveDelta);
                InternalDig(LastPosition.Value, radius);
            }
        }
        else
        {
            InternalDig(position, radius);
        }

        _lastPosition = position;
    }

    public void Clear()
    {
        // Clears the colour of both buffers to black. Clearing the active render target back to
        // null afterwards restores the default target.
        RenderTexture.active = _groundMaskA;
        GL.Clear(false, true, Color.black);
        RenderTexture.active = _groundMaskB;
        GL.Clear(false, true, Color.black);
        RenderTexture.active = null;    
    }

    void InternalDig(Vector3 position, float radius)
    {
        // The position is scaled into local units and shifted by 0.5, so a centred point maps to
        // the UV centre. For example, (0.2, -0.1) at scale 1 becomes (0.7, 0.4), and z carries the
        // radius.
        position /= transform.lossyScale.x;
        _digMaterial.SetVector("_CircleParams", position.WithZ(radius) - new Vector3(-0.5f, -0.5f, 0));
        Graphics.Blit(BackBuffer, FrontBuffer, _digMaterial);

        if (_groundRenderer != null)
        {
            _groundRenderer.material.SetTexture("_DigMask", FrontBuffer);

        }

        // After the swap, the texture just written becomes BackBuffer, which is the source for the
        // next stamp.
        FlipBuffers();
    }

    private void SetupRendering()
    {
        _groundMaskA = new RenderTexture(_maskResolution, _maskResolution, 0, RenderTextureFormat.R8);

        _groundMaskB = new RenderTexture(_maskResolution, _maskResolution, 0, RenderTextureFormat.R8);
        Clear();

        if (_groundRenderer != null)
        {
            _groundRenderer.material.SetTexture("_DigMask", FrontBuffer);
        }


        _digMaterial = new Material(_digMaterialShader);
    }

    private void FlipBuffers()
    {
        _buffersFlipped = !_buffersFlipped;
    }
}
