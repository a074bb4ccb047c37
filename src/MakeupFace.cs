using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class MakeupFace : MinigameWinBehaviour<MakeupMinigame>
{
    [SerializeField] private float _touchRadius = 0.2f;
    [SerializeField] private float _pointsNeccecary = 0.9f;


    [SerializeField] private List<Vector3> _allPoints;

    [SerializeField, Required] private Texture2D _makeupMaskTexture;

    [SerializeField, Required] private Renderer _meshProjectionRenderer;

    [SerializeField, Required] private Camera _projectionCamera;

    [SerializeField, Required] private Renderer _faceRenderer;

    [SerializeField, Required] private Material _faceMaterial;

    [SerializeField, Required] private ParticleSystem _puffParticle;
    [SerializeField] private SpriteRenderer _helperSprite;

    [SerializeField] private RenderTexture _maskRenderTexture;

    private readonly int _sphereParamsID = Shader.PropertyToID("_SphereParams");


    #if ODIN_INSPECTOR
    [Button]
    private void UpdatePointsToPaint()
    {
        var points = new List<Vector3>();
        _renderer = GetComponent<SkinnedMeshRenderer>();
        var mesh = new Mesh();
        _renderer.BakeMesh(mesh);

        for (var index = 0; index < mesh.uv.Length; index++)
        {
            Vector2 uv = mesh.uv[index];
            if (_makeupMaskTexture.GetPixelBilinear(uv.x, uv.y).r > .5f)
            {
                var point = mesh.vertices[index];
                point = transform.localToWorldMatrix.MultiplyPoint(point);
                points.Add(point);
            }
        }

        DestroyImmediate(mesh);
        _allPoints = new();
        foreach (var point in points)
        {
            if (!_allPoints.Contains(point)) _allPoints.Add(point);
        }
    }
    #endif

    private void OnDrawGizmosSelected()
    {
        foreach (Vector3 p in _allPoints)
        {
            Gizmos.DrawRay(p, Vector3.one * .01f);
        }

        Gizmos.DrawSphere(_allPoints[0], _touchRadius);
    }

    private MaterialPropertyBlock _propertyBlock;
    private SkinnedMeshRenderer   _renderer;
    private List<Vector3>         _pointsToDo;
    private float                 _minigameStartTime;

    public override bool IsDone => _pointsToDo.Count < _allPoints.Count * (1f - _pointsNeccecary);

    protected override void Awake()
    {
        _helperSprite.enabled = false;
        _renderer             = GetComponent<SkinnedMeshRenderer>();
        base.Awake();
        _pointsToDo        = new(_allPoints);
        _minigameStartTime = Time.unscaledTime;
        RenderTexture.active = _maskRenderTexture;
        GL.Clear(true,true, Color.clear);
        RenderTexture.active = null;
        
        
        _propertyBlock = new();

        _propertyBlock.SetVector(_sphereParamsID, new(10000, 0, 0, 1));

        _meshProjectionRenderer.SetPropertyBlock(_propertyBlock);

        this.DelayExec(0, () =>
        {
            _projectionCamera.clearFlags = CameraClearFlags.SolidColor;
            _faceRenderer.material       = _faceMaterial;
        });
    }


    private void Update()
    {
        _helperSprite.enabled = !IsDone;
        if (IsDone) return;
        if (Input.GetMouseButtonDown(0) && Time.unscaledTime - _minigameStartTime > .2f)
        {
            if (Physics.Raycast(_minigame.Camera.ScreenPointToRay(Input.mousePosition), out var hit))
            {
                var eye = hit.transform.GetComponent<MakeupMinigameEye>();
                if (eye!=null)
                {
                    eye.DoEyePoke();
                    return;
                }
                DoSkinTouch(hit.point);
                
            }
        }
        else
        {
            _propertyBlock.SetVector(_sphereParamsID, Vector4.zero);
            _meshProjectionRenderer.SetPropertyBlock(_propertyBlock);
        }
    }

    private static readonly int Step2 = Animator.StringToHash("Step2");

    private void DoSkinTouch(Vector3 hitPoint)
    {
        for (int i = 0; i < _pointsToDo.Count; i++)
        {
            var point = _pointsToDo[i];
            if (Vector3.Distance(hitPoint, point) <= _touchRadius)
            {
                _pointsToDo.RemoveAt(i);
                i--;
                if (_minigame.Preset.DoLipstick)
                {
                    _minigame.TutorialAnimation.SetTrigger(Step2);
                }
                else
                {
                    _minigame.TutorialDone();
                }
            }
        }

        Instantiate(_puffParticle, hitPoint, Quaternion.identity, _minigame.transform);

        _propertyBlock.SetVector(_sphereParamsID, new(hitPoint.x, hitPoint.y, hitPoint.z, _touchRadius));

        _meshProjectionRenderer.SetPropertyBlock(_propertyBlock);
        if (IsDone)
        {
            RenderTexture.active = _maskRenderTexture;
            GL.Clear(true,true, Color.white);
            RenderTexture.active = null;
        }
    }
}
