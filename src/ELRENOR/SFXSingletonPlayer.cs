using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

namespace ELRENOR
{
    /// <summary>
    /// This component can have multiple sounds playing at the same time.
    /// This component a singleton, meaning that you may use it using <code>SFXSingletonPlayer.Instance</code>
    /// from everywhere in your project.
    /// </summary>
    public class SFXSingletonPlayer : SFXAbstractPlayer
    {
        /// <summary>
        /// Lazy lookup in three steps: the cached instance, then a scene search, then a newly
        /// created object.
        /// </summary>
        public static SFXSingletonPlayer Instance
        {
            get
            {
                if (_Instance)
                    return _Instance;

                _Instance = FindObjectOfType<SFXSingletonPlayer>();
                // After quitting starts, no object is created, so this can return null.
                if (_Instance || applicationQuitting)
                    return _Instance;

				// The new component's Awake registers itself as _Instance.
				_Instance = new GameObject("SFXSingletonPlayer", typeof(SFXSingletonPlayer)).GetComponent<SFXSingletonPlayer>();
				return _Instance;
            }
        }
        public static bool HasInstance
        {
            get
            {
                // Unity's bool conversion is false for a destroyed instance too.
                return _Instance;
            }
        }

        protected static SFXSingletonPlayer _Instance;
        private static bool applicationQuitting;


        void OnApplicationQuit()
        {
            applicationQuitting = true;
        }

        protected override void Awake()
        {
            // A duplicate logs an error and skips base.Awake, so its currentlyPlaying stays null.
            if (HasInstance)
            {
                Debug.LogError("Multiple instances of SFXSingletonPlayer!", this);
                return;
            }
            _Instance = this;

            base.Awake();
        }


        public void Play(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            Internal_Play(sfx, audioMixerGroup);
        }
        public void PlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            StopAll();
            Play(sfx, audioMixerGroup);
        }
        /// <summary>
        /// Static method to play a sound from anywhere, provided the scene has an SFXManager in it.
        /// </summary>
        /// <param name="sfx"></param>
        /// <param name="audioMixerGroup"></param>
        public static void StaticPlay(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            // Outside play mode the static calls do nothing, so no player object is created in the
            // editor.
            if (Application.isPlaying)
                Instance.Play(sfx, audioMixerGroup);
        }
        /// <summary>
        /// Static method to stop playing a sound all instances of the sound.
        /// </summary>
        /// <param name="sfx"></param>
        public static void StaticStop(SFX sfx)
        {
            if (Application.isPlaying)
                Instance.Stop(sfx);
        }
        /// <summary>
        /// Static method to play a sound.
        /// If this sound is already playing, it is stopped before being played again.
        /// </summary>
        /// <param name="sfx"></param>
        /// <param name="audioMixerGroup"></param>
        public static void StaticPlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            if (Application.isPlaying)
                Instance.PlayNoOverlap(sfx, audioMixerGroup);
        }
        /// <summary>
        /// Static method to know if the selected sfx is already played by the singleton.
        /// </summary>
        /// <param name="sfx"></param>
        /// <returns></returns>
        public static bool StaticIsPlaying(SFX sfx)
        {
            // This call has no play-mode check, so it can create the player.
            return Instance.IsPlaying(sfx);
        }
    }
}
