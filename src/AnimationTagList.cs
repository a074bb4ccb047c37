/*
 * Singleton asset holding named groups of animation tag strings, placed under the
 * AnimationParameters singleton folder.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

[ScriptableSingletonFolder("AnimationParameters")]
public class AnimationTagList : ScriptableObjectSingleton<AnimationTagList>
{
    [System.Serializable]
    public struct AnimationTagGroup
    {
        public string groupName;
        public List<string> tags;
    }

    public List<AnimationTagGroup> tagGroups;
}
