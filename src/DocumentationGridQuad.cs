/*
 * Grid cell for the documentation minigame. The minigame calls CheckCollision once, and a cell is
 * active if its own trigger collider overlaps any other collider. Only active cells need clicking:
 * a click on an active cell hides its renderer and flashes its child sprite green, while a click
 * on an inactive cell flashes red. IsDone is true for inactive cells and for active cells once
 * they are clicked.
 */
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class DocumentationGridQuad : MinigameWinBehaviour<OptionalArtifactDocumentationMinigame>
{
    [SerializeField, Required] private Collider2D _clickCollider;

    private Collider2D     _collider;
    private Renderer       _renderer;
    private bool           _wasClicked;
    private SpriteRenderer _feedbackSprite;

    public  bool           IsActive { get; private set; }
    

    /// <summary>
    /// Tests the serialized click collider rather than the base Collider, so the clickable area can
    /// differ from the shape used for the overlap test.
    /// </summary>
    protected override bool    IsClicked => Input.GetMouseButtonDown(0) &&
                                               _clickCollider.OverlapPoint(_minigame.MouseWorldSpacePosition);

    public override
        bool IsDone => !IsActive || _wasClicked;

    protected override void Awake()
    {
        base.Awake();
        _collider       = GetComponent<Collider2D>();
        _renderer       = GetComponent<Renderer>();
        _feedbackSprite = GetComponentInChildren<SpriteRenderer>();
        _collider.isTrigger = true;
    }

    private void Update()
    {
        // Clicks stop counting once the minigame is won. A second click on an already clicked
        // active cell does nothing.
        if(!IsClicked || _minigame.Won) return;
        if(IsActive)
        {
            if(!_wasClicked)
            {
                _renderer.enabled = false;
                _wasClicked       = true;
                _feedbackSprite.color = Color.green;
                // Fade in over 0.2 seconds, then back out over 0.2 seconds, for a short flash.
                _feedbackSprite.DOFade(1, .2f).OnComplete(() =>
                {
                    _feedbackSprite.DOFade(0, .2f);
                });
                _minigame.TutorialDone();
                PlaySFX(_minigame.Mark);
            }
        }
        else
        {
            _feedbackSprite.color = Color.red;
            _feedbackSprite.DOFade(1, .2f).OnComplete(() =>
            {
                _feedbackSprite.DOFade(0, .2f);
            });
        }
    }

    public void CheckCollision()
    {
        // OverlapCollider with a default filter fills at most 8 results, and only whether the
        // count is above zero matters.
        IsActive = _collider.OverlapCollider(new(), new Collider2D[8]) > 0;
    }
}
