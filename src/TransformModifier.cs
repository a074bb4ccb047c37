/*
 * Inspector-callable helpers that grow the local scale evenly on all axes or snap the world
 * position to another transform's.
 */
using UnityEngine;
using ELRENOR;

public class TransformModifier : ELRENORMono
{
    public void AddScale(float value)
    {
        var currentScale = transformCached.localScale;
        transformCached.localScale = new Vector3(currentScale.x + value, currentScale.y + value, currentScale.z + value);
    }

    public void SetPosition(Transform point)
    {
        transformCached.position = point.position;
    }
}
