/*
 * Plays SFX assets through audio sources taken from AudioManager, and keeps a record of each sound
 * so it can later be found, adjusted or stopped. Internal_Play draws a sound index, sets up the
 * source from that SFX, and then starts one of two coroutines. The first stops the source when its
 * clip ends. The second keeps replaying it with fresh random settings. StopAll, Stop and
 * StopAudioSource hand sources back to AudioManager and remove their records. Awake must run
 * before any other call, because it creates the list they all use.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

namespace ELRENOR
{
    /// <summary>
    /// Base class to play sounds.
    /// </summary>
    public abstract class SFXAbstractPlayer : ELRENORMono
    {
        /// <summary>
        /// Holds one entry per started sound. An entry leaves when its one-shot ends or when a stop
        /// method removes it.
        /// </summary>
        protected List<SFXPlaying> currentlyPlaying;

        [SerializeField] private bool _debugSoundNames;


        /// <summary>
        /// An override must call base. Otherwise currentlyPlaying stays null and Internal_Play,
        /// Stop, SetPitch, SetVolume and IsPlaying throw; only StopAll checks for null.
        /// </summary>
        protected virtual void Awake()
        {
            currentlyPlaying = new List<SFXPlaying>();
        }

        /// <summary>
        /// Stopping the sources here, not only the coroutines, keeps them from playing on with no
        /// record left in this player.
        /// </summary>
        protected virtual void OnDisable()
        {
            StopAll();
        }

        protected virtual AudioSource GetAndSetupAudioSource(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            // The one index is passed on for clip, volume and pitch, so all three come from the
            // same Sound entry.
            int soundIndex = sfx.GetSoundIndex();
            AudioSource audioSource = AudioManager.Instance.Play(sfx.GetAudioClip(soundIndex), audioMixerGroup);

            SetupAudioSource(audioSource, sfx, soundIndex);

            return audioSource;
        }
        /// <summary>
        /// Sets-up the parameters of an AudioSource linked to an AudioClip based off of a scriptable SFX.
        /// </summary>
        /// <param name="audioSource"></param>
        /// <param name="sfx"></param>
        /// <param name="sfxSoundIndex"></param>
        /// <param name="getAudioClip"></param>
        protected virtual void SetupAudioSource(AudioSource audioSource, SFX sfx, int sfxSoundIndex, bool getAudioClip = false)
        {
            if (getAudioClip)
                audioSource.clip = sfx.GetAudioClip(sfxSoundIndex);
            // Looping stays off even for looping SFX. LoopingSound replays the clip itself, so
            // each cycle can pick a new sound.
            audioSource.loop = false;
            audioSource.volume = sfx.GetVolume(sfxSoundIndex);
            audioSource.pitch = sfx.GetPitch(sfxSoundIndex);
            audioSource.panStereo = sfx.GetPanStereo();
        }

        protected virtual void Internal_Play(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            if (!sfx || !audioMixerGroup)
                return;

            if (_debugSoundNames)
                Debug.Log("#SFX# " + sfx.name);

            AudioSource usedAudioSource = GetAndSetupAudioSource(sfx, audioMixerGroup);
            if (sfx.GetLoop())
            {
                currentlyPlaying.Add(new SFXPlaying(sfx, usedAudioSource,
                    StartCoroutine(LoopingSound(usedAudioSource, sfx))));
            }
            else
            {
                currentlyPlaying.Add(new SFXPlaying(sfx, usedAudioSource,
                    StartCoroutine(WaitForEndOfSound(usedAudioSource))));
            }
        }
        protected virtual void Internal_PlayNoOverlap(SFX sfx, AudioMixerGroup audioMixerGroup)
        {
            StopAll();
            Internal_Play(sfx, audioMixerGroup);
        }

        protected virtual IEnumerator WaitForEndOfSound(AudioSource audioSource)
        {
            if (!audioSource)
            {
                Debug.LogError("No Audio Source");
                yield break;
            }
            if (!audioSource.clip)
            {
                Debug.LogError("Audio Source " + audioSource.name + " has no clip");
                yield break;
            }

            // The wait is clip length divided by the absolute pitch. For example, a 2 s clip at
            // pitch 0.5 waits 4 s, and at pitch 2 waits 1 s.
            yield return new WaitForSeconds(audioSource.clip.length / Mathf.Abs(audioSource.pitch));

            StopAudioSource(audioSource);
        }
        protected virtual IEnumerator LoopingSound(AudioSource audioSource, SFX sfx)
        {
            while (true)
            {
                // Each cycle reuses the same source and draws a new index. It passes true so the
                // clip is swapped as well. The loop ends only when Stop or StopAll halts the
                // coroutine.
                yield return new WaitForSeconds(audioSource.clip.length / Mathf.Abs(audioSource.pitch));
                SetupAudioSource(audioSource, sfx, sfx.GetSoundIndex(), true);
                audioSource.Play();
            }
        }

        public virtual void StopAll()
        {
            // This also halts every coroutine held in the records, so clearing the list leaves
            // nothing running. If AudioManager has no instance, the records are still dropped but
            // their sources are not stopped.
            StopAllCoroutines();
            if (currentlyPlaying == null)
                return;

            var instance = AudioManager.Instance;
            if (instance)
            {
                for (int i = currentlyPlaying.Count; --i >= 0;)
                    instance.Stop(currentlyPlaying[i].audioSource);
            }
            currentlyPlaying.Clear();
        }
        public virtual void Stop(SFX sfx)
        {
            if (sfx == null)
                return;

            // Walking backwards keeps RemoveAt from skipping entries. Every overlapping play of
            // this SFX is stopped along with its coroutine.
            for (int i = currentlyPlaying.Count; --i >= 0;)
            {
                if (currentlyPlaying[i].sfx == sfx)
                {
                    AudioManager.Instance.Stop(currentlyPlaying[i].audioSource);
                    StopCoroutine(currentlyPlaying[i].coroutine);
                    currentlyPlaying.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Called when a one-shot ends. Only the record for this exact source is removed.
        /// </summary>
        protected virtual void StopAudioSource(AudioSource audioSource)
        {
            AudioManager.Instance.Stop(audioSource);

            for (int i = currentlyPlaying.Count; --i >= 0;)
            {
                if (currentlyPlaying[i].audioSource == audioSource)
                {
                    currentlyPlaying.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the pitch of all the currently playing sounds of the same sfx.
        /// </summary>
        /// <param name="sfx"></param>
        /// <param name="pitch"></param>
        public void SetPitch(SFX sfx, float pitch)
        {
            // Only the live sources change. A looping SFX resets pitch and volume from its asset
            // at its next cycle, through SetupAudioSource.
            if (sfx == null)
                return;

            for (int i = currentlyPlaying.Count; --i >= 0;)
            {
                if (currentlyPlaying[i].sfx == sfx)
                    currentlyPlaying[i].audioSource.pitch = pitch;
            }
        }
        /// <summary>
        /// Sets the volume of all the currently playing sounds of the same sfx.
        /// </summary>
        /// <param name="sfx"></param>
        /// <param name="volume"></param>
        public void SetVolume(SFX sfx, float volume)
        {
            if (sfx == null)
                return;

            for (int i = currentlyPlaying.Count; --i >= 0;)
            {
                if (currentlyPlaying[i].sfx == sfx)
                    currentlyPlaying[i].audioSource.volume = volume;
            }
        }

        /// <summary>
        /// Returns whether or not any of the sound played by this player (singleton or not) uses this sfx.
        /// </summary>
        /// <param name="sfx"></param>
        /// <returns></returns>
        public bool IsPlaying(SFX sfx)
        {
            for (int i = currentlyPlaying.Count; --i >= 0;)
            {
                if (currentlyPlaying[i].sfx == sfx) return true;
            }

            return false;
        }


        /// <summary>
        /// Links a sound to its source and coroutine, so Stop can end both together.
        /// </summary>
        protected class SFXPlaying
        {
            public SFX sfx;
            public AudioSource audioSource;
            public Coroutine coroutine;

            public SFXPlaying(SFX sfx, AudioSource audioSource, Coroutine coroutine)
            {
                this.sfx = sfx;
                this.audioSource = audioSource;
                this.coroutine = coroutine;
            }
        }
    }
}
