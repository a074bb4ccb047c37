/*
 * Base for parts of a minigame. Awake finds the owning minigame among the parents, the first 2D
 * collider in children and the object's own SpriteRenderer. IsClicked tests a left-button press
 * against the minigame's mouse world position, and PlaySFX plays sounds through the shared SFX
 * player with the game's minigame setting.
 */
using ELRENOR;
using MiveRix;
using UnityEngine;

public abstract class MinigameBehaviour<T> : MonoBehaviour where T : ITHMinigame
{
    protected T _minigame;

    public Collider2D     Collider       { get; private set; }
    protected SpriteRenderer   SpriteRenderer { get; set; }
    
    protected virtual bool    IsClicked     => Input.GetMouseButtonDown(0) &&
                                               Collider.OverlapPoint(_minigame.MouseWorldSpacePosition);
    protected bool             MouseHeldDown => Input.GetMouseButton(0);

    /// <summary>
    /// Subclasses that override Awake must call base, so that _minigame and Collider are set before
    /// use.
    /// </summary>
    [RequireBaseCall]
    protected virtual void Awake()
    {
        _minigame      = GetComponentInParent<T>();
        Collider       = GetComponentInChildren<Collider2D>();
        SpriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected void PlaySFX(ELRENOR.SFX sfx, bool onlyIfNotPlaying = false)
    {
        // With onlyIfNotPlaying, a sound that is already playing is not started again.
        if (onlyIfNotPlaying && SFXSingletonPlayer.StaticIsPlaying(sfx)) return;
        SFXSingletonPlayer.StaticPlay(sfx,ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
    }
}
