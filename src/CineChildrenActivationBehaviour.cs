/*
 * Sets the children of the bound transform active or inactive by index from a per-clip list of
 * flags. Until TriggerOnEnd runs, each frame reapplies the flags. TriggerOnEnd applies them once
 * to a given transform and then stops further frame updates.
 */
using UnityEngine;
using UnityEngine.Playables;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

[Serializable]
public class CineChildrenActivationBehaviour : PlayableBehaviour
{
    /// <summary>
    /// Entry i controls child i; extra entries or extra children are ignored, e.g. 5 children and 3
    /// flags change only children 0 to 2.
    /// </summary>
    public List<bool> childrenActivation;
    public Transform theTransform;

    private bool hasSkipped;

    public void TriggerOnEnd(Transform transform)
    {
        if (transform)
        {
            int numberOfModifiableElements = Math.Min(transform ? transform.childCount : 0, childrenActivation.Count);
            for (int i = 0; i < numberOfModifiableElements; i++)
            {
                transform.GetChild(i).gameObject.SetActive(childrenActivation[i]);
            }

            // Only set when a transform was given; afterwards ProcessFrame returns immediately.
            hasSkipped = true;
        }
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if(hasSkipped)
            return;

        theTransform = playerData as Transform;

        int numberOfModifiableElements = Math.Min(theTransform ? theTransform.childCount : 0, childrenActivation.Count);
        for (int i = 0; i < numberOfModifiableElements; i++)
        {
            theTransform.GetChild(i).gameObject.SetActive(childrenActivation[i]);
        }

        base.ProcessFrame(playable, info, playerData);
    }
}
