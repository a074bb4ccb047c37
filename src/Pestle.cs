/*
 * Draggable pestle: a click picks it up, and it follows the mouse while the button is held;
 * otherwise it sits at its start position. Each frame it updates a shadow and publishes in
 * PositionDelta how far it moved since the last frame. Herbs use that value to measure grinding
 * speed.
 */
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class Pestle : MinigameBehaviour<GrindHerbsMinigame>
{
    public Vector3 PositionDelta { get; private set; }
    [Required] [SerializeField] private SpriteRenderer _shadow = default;
    [SerializeField] private float _shadowFadeDistance = 0.5f;
    [SerializeField] private float _shadowShrinkSize = 0.6f;
    
    private Vector3 _initialPosition;
    private bool _pickedUp;
    protected override void Awake()
    {
        base.Awake();
        
        _initialPosition = transform.position;
    }

    private Vector3 _lastFramePosition;

    public void Update()
    {
        if (MouseHeldDown && _pickedUp)
        {
        	transform.position = _minigame.MouseWorldSpacePosition;
            SpriteRenderer.sortingOrder = 1000;
        }
        else
        {
            SpriteRenderer.sortingOrder = 591;

            _pickedUp = false;

            transform.position = _initialPosition;

            if (IsClicked)
            {
                _pickedUp = true;
                 
                transform.position = _minigame.MouseWorldSpacePosition;
				PlaySFX(_minigame.PickupMortarSfx, false);
            }

        }


	     // The shadow fades and shrinks with distance from the start. Fade distance 0.5 and
	     // distance 0.25 give alpha 0.5 and scale Lerp(0.6, 1, 0.5) = 0.8.
	     var shadowAmountNormalized = 1 - Mathf.Clamp01(Vector3.Distance(_initialPosition, transform.position) / _shadowFadeDistance);

	     _shadow.color = Color.white.WithA(shadowAmountNormalized);

	     _shadow.transform.localScale = Vector3.one * Mathf.Lerp(_shadowShrinkSize, 1, shadowAmountNormalized);

	     PositionDelta = transform.position - _lastFramePosition;

	     _lastFramePosition = transform.position;

	     Debug.Log(PositionDelta);
	    }
}
