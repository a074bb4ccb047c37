using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    /// <summary>
    /// This component can have multiple sounds playing at the same time.
    /// </summary>
    public class SFXPlayer : SFXAbstractPlayer
    {
        /// <summary>
        /// AudioMixerGroup used to play sounds.
        /// </summary>
        [NotNull("Please assign an Audio Mixer Group or this SoundPlayer will not play.")]
        [SerializeField] protected AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// If no mixer group is assigned, Internal_Play refuses to play.
        /// </summary>
        public void Play(SFX sfx)
        {
            Internal_Play(sfx, audioMixerGroup);
        }
        public void PlayNoOverlap(SFX sfx)
        {
            // Stops every sound of this player, not only those of the same sfx.
            StopAll();
            Play(sfx);
        }
    }
}
