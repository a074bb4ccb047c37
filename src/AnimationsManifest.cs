/*
 * Singleton asset pairing animation clips with tag lists; Instance returns the stored singleton
 * field directly.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

[ScriptableSingletonFolder("AnimationParameters")]
public class AnimationsManifest : ScriptableObjectSingleton<AnimationsManifest>
{
    [System.Serializable]
    public struct TaggedAnimation
    {
        public AnimationClip clip;
        public List<string> tags;

        /// <summary>
        /// A null or empty tag leaves the list empty rather than adding a blank entry.
        /// </summary>
        public TaggedAnimation(AnimationClip databaseClip, string tag = "")
        {
            clip = databaseClip;
            tags = new List<string>();

            if(!string.IsNullOrEmpty(tag))
                tags.Add(tag);
        }
    }


    public static AnimationsManifest Instance
    {
        get { return _instance; }
    }

    public void RefreshList()
	{

    }

    private void AddFrom(string path, string tag = "")
    {
        
    }
}
