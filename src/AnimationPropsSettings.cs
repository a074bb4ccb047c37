using System;
using UnityEngine;

/// <summary>
/// How a timed animation uses a prop: which prefab, when it appears and is released (ms from the
/// animation start), which hand, and what happens to it after.
/// </summary>
[Serializable]
public class AnimationPropsSettings
{
    public GameObject propPrefab;
    [Tooltip("Milliseconds after the animation start; 0 shows it at once.")]
    public int propShowTime;
    [Tooltip("Milliseconds after the animation start; 0 keeps it until the animation ends.")]
    public int propReleaseTime;
    public bool rightHand = true;
    [Tooltip("The prop must already be carried by the character.")]
    public bool characterShouldHaveIt;
    [Tooltip("Take a prop of this prefab already in the scene instead of a new one.")]
    public bool pickupExistingOne;
    public bool lockOnCharacter;
    [Tooltip("Keep the prefab's own position and rotation in the hand.")]
    public bool keepTransform;
    public bool isParticleFXProp;
    public bool keepInSceneAfterRelease;
    public bool loopProp;
    public bool releasePropAtEnd = true;
}
