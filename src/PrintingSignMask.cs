/*
 * A sign mask that stays hidden until the barren is pressed onto the paper. It latches done on the
 * first qualifying collision.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteMask))]
public class PrintingSignMask : MinigameWinBehaviour<PrintingMinigame>
{
    public override bool IsDone => _done;

    private bool _done;

    private SpriteMask _spriteMask;

    protected override void Awake()
    {
        base.Awake();
        _spriteMask = GetComponent<SpriteMask>();
        _spriteMask.enabled = false;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (!_done)
        {
            // Collisions count only after the paper is placed and only from an object under a
            // PrintingBarren.
            if (_minigame.PrintingPaper.IsDone)
            {
                if (other.gameObject.GetComponentInParent<PrintingBarren>())
                {
                    _done = true;
                    _spriteMask.enabled = true;

                    PlaySFX(_minigame.PrintSfx, true);
                }
            }
        }
    }
}
