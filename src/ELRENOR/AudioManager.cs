/*
 * Plays audio clips through a pool of AudioSources and keeps three exposed parameters of the
 * master mixer in step with PlayerPrefs. Init must run first. It keeps the object alive across
 * scene loads, creates the pool under the chosen parent, copies each stored parameter from
 * PlayerPrefs into the master mixer, and only then sets initialized. Play takes a source from the
 * pool, points it at the clip and mixer group, and starts it; the returned source is what Stop
 * later hands back to the pool. Parameter writes go to the mixer first and are saved only when the
 * mixer accepts them, while reads fall back to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class AudioManager : Singleton<AudioManager>
    {
        [Space(6)] [SerializeField] protected string masterGroupName = "Master";

        [Header("Exposed Parameters")] [SerializeField]
        protected string globalMasterVolumeParameter = "GlobalMasterVolume";

        [SerializeField] protected string globalMusicVolumeParameter = "GlobalMusicVolume";
        [SerializeField] protected string globalSFXVolumeParameter = "GlobalSFXVolume";


        /// <summary>
        /// Number of AudioSources the pool is created with in Init.
        /// </summary>
        [Header("Audio Manager Settings")] [SerializeField]
        protected int audioSourcePoolSize = 30;

        protected AudioSourcePool audioSourcePool;
        public bool initialized { get; protected set; }

        
        [Header("Mixers")]
        [NotNull("Please assign a Master Mixer.")]
        public AudioMixer masterMixer;
        [SerializeField] protected List<AudioMixer> childrenMixers;
        
        
        [Tooltip("If set to null, the transform of the AudioManager will be used.")] [SerializeField]
        protected Transform audioSourcePoolParent;

        #region Singleton

        public override IEnumerator Init()
        {
            DontDestroyOnLoad(this.gameObject);

            // A missing or destroyed parent tests false in Unity's object check, so the manager's
            // own transform is used instead.
            audioSourcePoolParent = audioSourcePoolParent ? audioSourcePoolParent : transform;
            
            audioSourcePool = new AudioSourcePool();
            audioSourcePool.InitWithSize(audioSourcePoolSize, audioSourcePoolParent);

            // PlayerPrefs.GetFloat returns 0 for a key that was never saved, so on a first run
            // each of these parameters is set to 0.
            InitGlobalParameter(globalMasterVolumeParameter);
            InitGlobalParameter(globalMusicVolumeParameter);
            InitGlobalParameter(globalSFXVolumeParameter);

            
            
            // Set before base.Init() is returned, so the flag is already true while the base
            // enumerator runs.
            initialized = true;
            return base.Init();
        }

        #endregion

        #region Play API

        public virtual AudioSource Play(AudioClip clip, AudioMixerGroup mixerGroup)
        {
            // Relies on audioSourcePool, which exists only after Init has run.
            AudioSource source = GetAndSetupAudioSource(clip, mixerGroup);
            source.Play();
            return source;
        }

        protected virtual AudioSource GetAndSetupAudioSource(AudioClip clip, AudioMixerGroup mixerGroup)
        {
            AudioSource source = audioSourcePool.Spawn();
            source.outputAudioMixerGroup = mixerGroup;
            source.clip = clip;
            return source;
        }

        /// <summary>
        /// Passes the source back to the pool, whose despawn step stops it and clears its clip.
        /// </summary>
        public virtual void Stop(AudioSource source)
        {
            audioSourcePool.Despawn(source);
        }

        #endregion

        #region Mixer API

        /// <summary>
        /// delay is the transition time in seconds given to TransitionTo. An unknown snapshot name
        /// logs an error and leaves the mixer unchanged.
        /// </summary>
        public virtual void ApplySnapshot(AudioMixer mixer, string snapshotName, float delay = .5f)
        {
            AudioMixerSnapshot snapshot = mixer.FindSnapshot(snapshotName);
            if (snapshot == null)
            {
                Debug.LogError("Snapshot '" + snapshotName + "' not found. Transition aborted.");
                return;
            }

            snapshot.TransitionTo(delay);
        }

        public virtual AudioMixer GetMixerByName(string mixerName)
        {
            var count = childrenMixers.Count;
            // Walks the list from the last entry to the first, so when two mixers share a name the
            // later one is returned; null means no match.
            while ((count = count-1)>=0)
            {
                if (childrenMixers[count].name == mixerName)
                    return childrenMixers[count];
            }

            return null;
        }
        #endregion
        
        
        
        #region Modes : Main API

        //Exposed parameters ; manages Modes
        public virtual void ChangeGlobalParameter(string paramName, float value)
        {
            // SetFloat returns false for a name the mixer does not expose, and then nothing is
            // saved to PlayerPrefs.
            if (masterMixer.SetFloat(paramName, value))
                PlayerPrefs.SetFloat(paramName, value);
        }
        
        public float GetGlobalParameter(string paramName)
        {
            // When the mixer cannot supply the value, the saved one is used instead, which is 0 if
            // it was never stored.
            if (!masterMixer.GetFloat(paramName, out var src))
            {
                Debug.LogWarning("Couldn't get " + paramName + " from masterMixer, using PlayerPrefs");
                src = PlayerPrefs.GetFloat(paramName);
            }

            Debug.Log(paramName + "=" + src.ToString("0.00"));
            return src;
        }

        private void InitGlobalParameter(string paramName)
        {
            var value = PlayerPrefs.GetFloat(paramName);
            Debug.Log("Init " + paramName + " to " + value.ToString("0.00"));
            // The result of SetFloat is not checked here.
            masterMixer.SetFloat(paramName, value);
        }

        public float GetGlobalVolume() => GetGlobalParameter(globalMasterVolumeParameter);
        public float GetGlobalMusicVolume() => GetGlobalParameter(globalMusicVolumeParameter);
        public float GetGlobalSFXVolume() => GetGlobalParameter(globalSFXVolumeParameter);

        public virtual void ChangeGlobalVolume(float volume) =>
            ChangeGlobalParameter(globalMasterVolumeParameter, volume);

        public void ChangeGlobalMusicVolume(float volume) => ChangeGlobalParameter(globalMusicVolumeParameter, volume);
        public void ChangeGlobalSFXVolume(float volume) => ChangeGlobalParameter(globalSFXVolumeParameter, volume);

        #endregion

        /// <summary>
        /// Only logs the problems it finds; nothing is stopped by them.
        /// </summary>
        public override void SanityCheck()
        {
            if (masterMixer == null)
                Debug.LogError("Master Mixer variable is null.");
            if (string.IsNullOrEmpty(masterGroupName))
                Debug.LogError("Master Group Name should not be empty (usually is 'Master').");

            base.SanityCheck();
        }
    }
}
