/*
 * Marks one digsite obstacle as cleared when the touch point lies inside its polygon collider: it
 * hides the sprite, reports tutorial progress and, on the first hit only, spawns the destroy
 * particles and plays a stone or wood sound.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class ClearDigsiteSimpleObstacle : MinigameWinBehaviour<ClearDigsiteMinigame>
{
    [SerializeField] private ParticleSystem _destroyParticle;
    
    private PolygonCollider2D _collider;
    private SpriteRenderer _renderer;
    private bool _isDone;

    public override bool IsDone => _isDone;

    protected override void Awake()
    {
        base.Awake();
        _collider = GetComponent<PolygonCollider2D>();
        // Looked up in the parents because Update reads the minigame's touch collider every frame.
        _minigame = GetComponentInParent<ClearDigsiteMinigame>();
        _renderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (_collider.OverlapPoint(_minigame.TouchCollider.transform.position))
        {
            if (!IsDone && _destroyParticle != null)
            {
                Instantiate(_destroyParticle, transform.position, transform.rotation, transform);
                // The sound follows the particle prefab's name: names containing "Stone" play the
                // stone sound, all others the wood sound.
                if (_destroyParticle.name.Contains("Stone"))
                {
                    ELRENOR.SFXSingletonPlayer.StaticPlay(_minigame.DestroyStone, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
                else
                {
                    ELRENOR.SFXSingletonPlayer.StaticPlay(_minigame.DestroyWood, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
                }
            }

            _isDone = true;
            _renderer.enabled = false;

            _minigame.TutorialDone();
        }
    }
}
