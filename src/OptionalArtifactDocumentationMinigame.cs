/*
 * Documentation minigame for an optional artifact. On start it puts the artifact's sprite on both
 * the display and the shape renderer and adds a PolygonCollider2D built from the sprite to the
 * shape. It then has each DocumentationGridQuad test for overlap, so only cells touching the
 * artifact's outline become active. On win, it shrinks the display sprite after the show-box
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class OptionalArtifactDocumentationMinigame : OptionalArtifactMinigameBase<OptionalArtifactDocumentationMinigamePreset>
{
    [SerializeField, Required] private SpriteRenderer _spriteRenderer;
    [SerializeField, Required] private SpriteRenderer _shapeRenderer;
    [SerializeField]           private SFX            _mark;

    private PolygonCollider2D        _spriteCollider;
    private DocumentationGridQuad[]  _documentationGridQuads;
    private ITHMinigame              _minigame;

    public override bool IsInfinite => true;
    
    public SFX Mark => _mark;

    protected override void WinGame()
    {
        // Scales the sprite to 0.035 over 0.3 seconds.
        this.DelayExec(_showBoxDelay, () => 
            _spriteRenderer.transform.DOScale(0.035f, .3f));
        base.WinGame();
    }

    protected override IEnumerator StartMinigame()
    {
        SetupRendering();
        _documentationGridQuads = GetComponentsInChildren<DocumentationGridQuad>();
        for(int i = 0; i < _documentationGridQuads.Length; i++)
        {
            // Runs after SetupRendering, so the artifact's polygon collider already exists when
            // the cells test for overlap.
            _documentationGridQuads[i].CheckCollision();
        }
        yield return null;
    }

    protected override List<GameObject> GetObjectsToHighlite()
    {
        var result = new List<GameObject>();
        result.Add(_spriteRenderer.gameObject);
        return result;
    }


    private void SetupRendering()
    {
        _spriteRenderer.sprite = _optional.Sprite;
        
        _shapeRenderer.sprite = _optional.Sprite;
        _spriteCollider       = _shapeRenderer.gameObject.AddComponent<PolygonCollider2D>();
    }
}
