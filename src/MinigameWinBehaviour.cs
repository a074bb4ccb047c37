/*
 * Win-condition part that can be chained. IsReady is true when no previous part is set or the
 * previous part is done, so a minigame can gate parts one after another. Bounds uses the collider
 * when there is one and otherwise falls back to the sprite renderer.
 */
using UnityEngine;

public abstract class MinigameWinBehaviour<T0> : MinigameBehaviour<T0>, IMinigameWinBehaviour where T0 : ITHMinigame
{
    protected IMinigameWinBehaviour _previous;
    public abstract bool IsDone { get; }

    public bool IsReady
    {
        get { return _previous == null || _previous.IsDone; }
    }

    public void SetPrevious(IMinigameWinBehaviour winBehaviour)
    {
        _previous = winBehaviour;
    }

    public Transform Transform => transform;

    public Bounds Bounds
    {
        get
        {
            if(Collider != null) return Collider.bounds;
            return SpriteRenderer.bounds;
        }
    }
}
