/*
 * Contract for a win behaviour that reports whether it is done, links to a previous one, and
 * exposes its transform and bounds.
 */
using UnityEngine;

public interface IMinigameWinBehaviour
{
    bool IsDone
    {
        get;
    }

    void SetPrevious(IMinigameWinBehaviour winBehaviour);

    Transform Transform
    {
        get;
    }

    Bounds Bounds
    {
        get;
    }
}
