using System;
using ELRENOR.Core;
using UnityEngine;
using Sirenix.OdinInspector;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Random = UnityEngine.Random;

namespace ELRENOR
{
    [AssetSelector(Paths = "Assets/SylaZo/Sounds/SFX")]
    public class SFX : ScriptableObject, ISerializationCallbackReceiver
    {
        #region Fields ----------------------------------------------
        #region Audio Clips
        [Header("Audio Clips")]
        [Tooltip("The SFX can have multiple versions of its sound.\n"
               + "A 'walk' SFX for example, has multiple versions of its 'steps' sound.")]
        [SerializeField] protected Sound[] sounds;
        #endregion
        #region Volume
        [Header("Volume")]
        [Tooltip("The volume applied to all of the audio clips.")]
        [Range(0f, 1f)]
        [SerializeField] protected float globalVolume = 1f;
        [Space(6f)]
        [Tooltip("Whether or not to randomize the volume of the SFX.")]
        [SerializeField] protected bool randomizeVolume;
        [Tooltip("The volume will be modified by additionning it with a random value within this range.")]
        [MinMaxRange(-1f, 1f)]
        [SerializeField] protected MinMaxRange randomVolumeRange;
        #endregion
        #region Pitch
        private const float minPitch = 0.05f;
        private const float maxPitch = 10f;
        [Header("Pitch")]
        [Tooltip("The pitch applied to all of the audio clips.")]
        [Range(minPitch, maxPitch)]
        [SerializeField] protected float globalPitch = 1f;
        [Space(6f)]
        [Tooltip("Whether or not to randomize the pitch of the SFX.")]
        [SerializeField] protected bool randomizePitch;
        [Tooltip("The pitch will be modified by additionning it with a random value within this range.")]
        [MinMaxRange(-10f, 10f)]
        [SerializeField] protected MinMaxRange randomPitchRange;
        #endregion
        #region Pan Stereo
        [Header("Pan Stereo")]
        [Tooltip("The pan stereo of the SFX.")]
        [Range(-1f, 1f)]
        [SerializeField] protected float panStereo;
        #endregion
        #region Looping
        [Header("Misc")]
        [Tooltip("When played, should the SFX keep looping until it is manually stopped?\n"
               + "If looping, at each loop the SFX will be randomized if the randomize settings have been checked.")]
        [SerializeField] protected bool loop;
        #endregion
        #region --------- Others
        protected bool nbSoundsChecked, onlyOneSound;
        #endregion
        #endregion

        /// <summary>
        /// Returns a random clip and its random volume and pitch as defined in this scriptable object.
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="volume"></param>
        /// <param name="pitch"></param>
        public void GetSound(out AudioClip clip, out float volume, out float pitch, out float panStereo)
        {
            // Get the values.
            var soundIndex = GetSoundIndex();
            clip = GetAudioClip(soundIndex);
            volume = GetVolume(soundIndex);
            pitch = GetPitch(soundIndex);
            panStereo = GetPanStereo();
        }
        public int GetSoundIndex()
        {
            if (onlyOneSound) return 0;

            if (!nbSoundsChecked)
                onlyOneSound = sounds.Length == 1;

            return Random.Range(0, sounds.Length);
        }
        public AudioClip GetAudioClip(int soundIndex)
        {
            return sounds[soundIndex].clip;
        }
        public float GetVolume(int soundIndex)
        {
            var returnValue = sounds[soundIndex].volume * globalVolume;
            if (randomizeVolume)
                returnValue += randomVolumeRange.Value;

            return Mathf.Clamp(returnValue, 0f, 1f);
        }
        public float GetPitch(int soundIndex)
        {
            var returnValue = sounds[soundIndex].pitch * globalPitch;
            if (randomizePitch)
                returnValue += randomPitchRange.Value;

            return Mathf.Clamp(returnValue, minPitch, maxPitch);
        }
        public float GetPanStereo()
        {
            return panStereo;
        }
        public bool GetLoop()
        {
            return loop;
        }

        // The sounds held by this scriptable object.
        [Serializable]
        protected class Sound
        {
            [Tooltip("The audio file of this clip.")]
            public AudioClip clip;
            [Tooltip("The volume applied to this clip.")]
            [Range(0f, 1f)]
            public float volume = 1f;
            [Tooltip("The pitch applied to this clip.")]
            [Range(-10f, 10f)]
            public float pitch = 1f;

            [HideInInspector]
            public bool initialized;

            public void ReInitValues()
            {
                volume = 1f;
                pitch = 1f;

                initialized = true;
            }
        }

        public void OnBeforeSerialize()
        {
            if (sounds == null)
                return;

            for (int i = sounds.Length; --i >= 0;)
            {
                if (!sounds[i].initialized)
                    sounds[i].ReInitValues();    // Reinitialize the values.
            }
        }
        public void OnAfterDeserialize() { }
    }
}
