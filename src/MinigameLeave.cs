/*
 * Leaf that must be pulled off and dropped onto the plate. A press on it starts a drag, and
 * dragging it past the minigame's snap distance snaps it off once, with particles and a sound.
 * Releasing before the snap tweens it back to its original position. Releasing after the snap sets
 * it falling at one unit per second, and it is done once it reaches plate height: within half the
 * plate width it lands, otherwise time is removed and it keeps falling to y -1.
 */
using DG.Tweening;
using MiveRix;
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class MinigameLeave : MinigameWinBehaviour<CutLeavesMinigame>
{
    private          bool    _isDone;
    private          bool    _isSnapped = false;
    private          bool    _isDragging;
    private          bool    _isFalling;
    private          Vector3 _startPos;
    private          Vector3 _originalPosition;
    public override bool IsDone => _isDone;

    private void Start()
    {
        _originalPosition = transform.position;
    }

    private void Update()
    {
        if(_isFalling)
        {
            transform.position += Vector3.down * Time.deltaTime;

            // The IsDone guard makes the plate check, and any penalty, happen only once per leaf.
            if(!IsDone && transform.position.y <= _minigame.Plate.position.y)
            {
                _isDone = true;
                // For example, a plate at x 0 with width 2 accepts leaves with |x| up to 1.
                if(Mathf.Abs(transform.position.x - _minigame.Plate.position.x) <= _minigame.PlateWidth / 2)
                {
                    transform.position = transform.position.WithY(_minigame.Plate.position.y);
                    _isFalling         = false;
                    _minigame.TutorialDone();
                }
                else
                {
                    _minigame.RemoveTime(_minigame.PenaltyTime);
                }
            }

            // Only a missed leaf gets here still falling; this stops it below the scene.
            if(transform.position.y <= -1)
            {
                _isFalling = false;
            }
        }
        else
        {
            if(!IsDone)
            {
                // _isDragging stays true until the return tween completes, so a new grab cannot
                // start while the leaf is moving back.
                if(!_isDragging && Collider.OverlapPoint(_minigame.MouseWorldSpacePosition) && Input.GetMouseButtonDown(0))
                {
                    _startPos  = _minigame.MouseWorldSpacePosition;
                    _isDragging = true;
                }

                if(_isDragging && !MouseHeldDown)
                {
                    if(_isSnapped)
                    {
                        _isDragging = false;
                        _isFalling  = true;
                    }
                    else
                    {
                        transform.DOMove(_originalPosition, 0.3f)
                                 .SetEase(Ease.InOutQuad)
                                 .OnComplete(() => _isDragging = false);
                       
                    }
                }
                else if(_isDragging)
                {
                    // Applies the mouse offset from the grab point, so the leaf does not jump to
                    // the cursor.
                    transform.position = _originalPosition + (_minigame.MouseWorldSpacePosition - _startPos);
                    if (!_isSnapped && Vector3.Distance(transform.position, _originalPosition) > _minigame.LeavesSnapDistance)
                    {
                        _isSnapped = true;
                        Instantiate(_minigame.SnapOffParticles, transform.position, transform.rotation, transform.parent);
                        PlaySFX(_minigame.SnapSfx);
                    }
                }
            }
        }
    }
}
