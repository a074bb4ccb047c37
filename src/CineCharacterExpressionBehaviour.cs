/*
 * Per-clip facial expression data: the target expression plus a hidden start pose that the mixer
 * fills the first time the clip is weighted.
 */
using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class CineCharacterExpressionBehaviour : PlayableBehaviour
{
    [HideInInspector]
    public FacialExpression.Settings fromExpression;

    [Tooltip("Setting this to null will 'clear' the current facial expression.\nYou should NOT try to blend with a null expression.")]
    public FacialExpression facialExpression;

    public override void OnGraphStart(Playable playable)
    {
    }
}
