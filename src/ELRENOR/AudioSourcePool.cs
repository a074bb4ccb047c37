/*
 * Pools AudioSources and resets them on each hand-out and return. Created sources never play on
 * awake. Every spawn restores loop, volume, pitch, pan and playback position to defaults, so a
 * previous use does not leak into the next. Every despawn stops the source and drops its clip.
 */
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A Pool for AudioSource objects
    /// </summary>
    public class AudioSourcePool : AbstractBehaviourPool<AudioSource>
    {
        public override void InitWithSize(int size, Transform theParentTransform)
        {
            base.InitWithSize(size, theParentTransform);
        }

        protected override AudioSource CreateObject()
        {
            AudioSource source = base.CreateObject();
            source.playOnAwake = false;
            return source;
        }
        
        
        protected override void OnObjectSpawned(AudioSource theObject)
        {
            theObject.loop = false;
            theObject.volume = 1;
            theObject.pitch = 1;
            theObject.panStereo = 0;
            theObject.time = 0;
        }

        protected override void OnObjectDespawned(AudioSource theObject)
        {
            if (!theObject) return;
            theObject.Stop();
            theObject.clip = null;
        }
    }
}
