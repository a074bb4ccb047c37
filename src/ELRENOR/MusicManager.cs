using System;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

namespace ELRENOR
{
    /// <summary>
    /// Singleton music player. It keeps one playing source and, only while a cross-fade runs, a
    /// second incoming source in sourceNext.
    /// </summary>
    public class MusicManager : Singleton<MusicManager>
    {
        /// <summary>
        /// The musics this MusicManager can play.
        /// </summary>
        [SerializeField]
        protected List<Music> musics;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        [Tooltip("in milliseconds.")]
        [SerializeField]
        protected int crossFadeDuration = 500;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        [Tooltip("in milliseconds.")]
        [SerializeField]
        protected int fadeOutDuration = 500;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        [Tooltip("in milliseconds.")]
        [SerializeField]
        protected int fadeInDuration = 500;

        /// <summary>
        /// The currently playing Music.
        /// </summary>
        protected Music currentMusic;
        /// <summary>
        /// The audio source currently playing.
        /// </summary>
        protected AudioSource sourcePlaying;
        /// <summary>
        /// When cross-fading, the next audio source to play.
        /// </summary>
        protected AudioSource sourceNext;
        /// <summary>
        /// These handles are kept so Stop and later Play calls can cancel the coroutines that still
        /// touch the sources.
        /// </summary>
        protected Coroutine coroutineMusicPlaying,
                            coroutineNextMusicPlaying,
                            coroutineInterruptCurrentMusic;
        /// <summary>
        /// Read each frame by StartPlayingNextMusic. Internal_Play and Stop reset it.
        /// </summary>
        protected bool musicPaused;

        public override IEnumerator Init()
        {
            // Marks this object to persist across scene loads, so the music keeps playing through
            // them.
            DontDestroyOnLoad(gameObject);

            return base.Init();
        }

        /// <summary>
        /// Returns the index of a given music, or -1 if it is not defined
        /// in the array of clips this player can play.
        /// </summary>
        /// <param name="musicName"></param>
        /// <returns></returns>
        public int GetIndexOfMusic(string musicName)
        {
            // Searches from the end, so when two entries share a name the later one wins.
            for (int i = musics.Count; --i >= 0;) if (musics[i].name == musicName) return i;

            return -1;
        }

        public void Play(string musicName, bool crossFade = true)
        {
            Play(GetIndexOfMusic(musicName), crossFade);
        }
        /// <summary>
        /// Plays the selected music by its index.
        /// </summary>
        /// <param name="musicIndex">The index of the music you wish to play.</param>
        /// <param name="crossFade">Whether or not you want a smooth cross-fade between the current and next musics.</param>
        public void Play(int musicIndex, bool crossFade = true)
        {
            // An out-of-range index does nothing, including the -1 returned for an unknown name.
            if (musicIndex < 0 || musicIndex >= musics.Count)
                return;

            Play(musics[musicIndex], crossFade);
        }
        /// <summary>
        /// Plays the selected music.
        /// </summary>
        /// <param name="music">The music you wish to play.</param>
        /// <param name="crossFade">Whether or not you want a smooth cross-fade between the current and next musics.</param>
        public void Play(Music music, bool crossFade = true)
        {
            Internal_Play(music, crossFade);
        }
        protected void Internal_Play(Music music, bool crossFade, bool skipIntro = false)
        {
            // A null music leaves the current playback untouched.
            if (!music)
                return;

            musicPaused = false;

            // A cross-fade needs an existing source to fade out. Otherwise the old music is cut
            // instantly.
            if (crossFade && sourcePlaying)
            {
                if (sourceNext)
                    AudioManager.Instance.Stop(sourceNext);
                sourceNext = SetupAudioSourceForMusic(music, skipIntro);
                // The incoming source starts silent, and StartPlayingNextMusic ramps it up to
                // music.volume.
                sourceNext.volume = 0f;

                // Only one fade coroutine may drive sourceNext at a time.
                if (coroutineNextMusicPlaying != null)
                    StopCoroutine(coroutineNextMusicPlaying);
                coroutineNextMusicPlaying = StartCoroutine(StartPlayingNextMusic(music));
            }
            else
            {
                if (sourcePlaying)
                    // Don't fade out this music.
                    Stop(false);

                sourcePlaying = SetupAudioSourceForMusic(music, skipIntro);
                currentMusic = music;
                coroutineMusicPlaying = StartCoroutine(MusicPlaying(music, skipIntro));
            }
        }
        protected AudioSource SetupAudioSourceForMusic(Music music, bool skipIntro = false)
        {
            // Check if we will use the intro of this clip.
            bool useIntro = !skipIntro && music.intro;

            AudioSource audioSource = AudioManager.Instance.Play(useIntro ? music.intro : music.main,
                                                                 music.audioMixerGroup);
            // The source must not loop while the intro plays. Looping applies only to the main
            // clip, which replaces the intro later.
            audioSource.loop = !useIntro && music.loop;
            audioSource.volume = music.volume;
            audioSource.pitch = music.pitch;
            audioSource.panStereo = music.panStereo;

            return audioSource;
        }
        /// <summary>
        /// Coroutine for when the music starts playing, started by Play().
        /// </summary>
        /// <param name="music"></param>
        /// <returns></returns>
        protected IEnumerator MusicPlaying(Music music, bool skipIntro = false)
        {
            if (!skipIntro && music.intro)
            {
                // The main clip replaces the intro on the same source once the intro's length has
                // elapsed.
                yield return WaitWhileNotPaused(music.intro.length - sourcePlaying.time);

                sourcePlaying.clip = music.main;
                sourcePlaying.loop = music.loop;

                sourcePlaying.Play();
            }

            // Non-looping music releases its source after one pass of the main clip, with no fade.
            if (!music.loop)
            {
                yield return WaitWhileNotPaused(music.main.length);

                // Don't fade out this music.
                Stop(false);
            }
        }
        private IEnumerator WaitWhileNotPaused(float seconds)
        {
            while (seconds > 0f)
            {
                if (!musicPaused)
                    seconds -= Time.deltaTime;
                yield return null;
            }
        }
        /// <summary>
        /// Coroutine for when  <paramref name="music"/> starts playing while another music is already playing,
        /// started by Play() with crossFade == true.
        /// </summary>
        /// <param name="music"></param>
        /// <returns></returns>
        protected IEnumerator StartPlayingNextMusic(Music music)
        {
            sourceNext.volume = 0.0f;

            bool shouldSkipIntro = false;
            // Example: 500 ms gives 0.5 s. At volume 1 and 60 fps, each frame moves both volumes
            // by about 0.033.
            float endTime = Time.realtimeSinceStartup + crossFadeDuration / 1000f;

            while (true)
            {
                if (musicPaused)
                {
                    float pauseStart = Time.realtimeSinceStartup;
                    yield return null;
                    endTime += Time.realtimeSinceStartup - pauseStart;
                    continue;
                }

                sourceNext.volume += Time.deltaTime * music.volume / (crossFadeDuration / 1000f);
                sourcePlaying.volume -= Time.deltaTime * currentMusic.volume / (crossFadeDuration / 1000f);

                // End, the next music is now the playing music.
                if (Time.realtimeSinceStartup >= endTime || !sourcePlaying)
                {
                    // Stop the old music.
                    if (sourcePlaying)
                        AudioManager.Instance.Stop(sourcePlaying);

                    // Switch sources.
                    sourcePlaying = sourceNext;
                    // Snap to the exact target, because the per-frame steps rarely land on it.
                    sourcePlaying.volume = music.volume;
                    sourceNext = null;

                    currentMusic = music;

                    if (coroutineMusicPlaying != null)
                        StopCoroutine(coroutineMusicPlaying);
                    // If the intro already finished during the fade, it is not played again.
                    coroutineMusicPlaying = StartCoroutine(MusicPlaying(music, shouldSkipIntro));

                    yield break;
                }
                // Switch from intro sound to main sound smoothly by waiting until
                // the intro sound has played for the duration of the cross fade.
                else if (music.intro && !shouldSkipIntro && !sourceNext.isPlaying)
                {
                    // Once the intro ends mid-fade, the incoming source switches to the main clip.
                    sourceNext.clip = music.main;
                    sourceNext.loop = music.loop;
                    sourceNext.Play();
                    shouldSkipIntro = true;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Smoothly change from the current music to the selected music over 
        /// a certain time.
        /// </summary>
        /// <param name="music"></param>
        public void FadeIn(Music music)
        {
            if (!music)
                return;

            if (sourcePlaying)
                Play(music);
            else
            {
                Play(music, false);
                // Starts silent and ramps up. The ramp length comes from crossFadeDuration.
                sourcePlaying.volume = 0f;
                StartCoroutine(FadeInMusic());
            }
        }
        protected IEnumerator FadeInMusic()
        {
            float endTime = Time.realtimeSinceStartup + crossFadeDuration / 1000f;

            while (Time.realtimeSinceStartup < endTime)
            {
                // Stop clears these mid-fade, and the coroutine then exits without touching them.
                if (!sourcePlaying || !currentMusic)
                    yield break;

                sourcePlaying.volume += Time.deltaTime * currentMusic.volume / (crossFadeDuration / 1000f);
                yield return null;
            }

            // Snap to the exact target volume when the time is up.
            sourcePlaying.volume = currentMusic.volume;
        }

        public void Pause()
        {
            // The flag is set even when nothing is playing.
            musicPaused = true;
            if (!sourcePlaying)
                return;
            sourcePlaying.Pause();

            if (!sourceNext)
                return;
            sourceNext.Pause();
        }
        public void Resume()
        {
            UnPause();
        }
        public void UnPause()
        {
            musicPaused = false;
            if (!sourcePlaying)
                return;
            sourcePlaying.UnPause();

            if (!sourceNext)
                return;
            sourceNext.UnPause();
        }
        /// <summary>
        /// Stops the currently playing music.
        /// </summary>
        public void Stop(bool fadeOut = false)
        {
            // Coroutines are cancelled first so none of them touches the sources after release.
            musicPaused = false;
            if (coroutineMusicPlaying != null)
                StopCoroutine(coroutineMusicPlaying);
            if (coroutineNextMusicPlaying != null)
                StopCoroutine(coroutineNextMusicPlaying);
            if (coroutineInterruptCurrentMusic != null)
                StopCoroutine(coroutineInterruptCurrentMusic);

            if (sourceNext)
                AudioManager.Instance.Stop(sourceNext);
            sourceNext = null;

            if (fadeOut)
                StartCoroutine(StopWithFadeOut(sourcePlaying, currentMusic));
            else if (sourcePlaying)
                AudioManager.Instance.Stop(sourcePlaying);

            sourcePlaying = null;
            currentMusic = null;
        }
        protected IEnumerator StopWithFadeOut(AudioSource audioSource, Music music)
        {
            if (!audioSource || !music)
                yield break;

            // Example: fadeOutDuration 500 at volume 1 reaches silence in about 0.5 s.
            while (audioSource.volume > 0.0f)
            {
                audioSource.volume -= Time.deltaTime * music.volume / (fadeOutDuration / 1000f);
                yield return null;
            }

            AudioManager.Instance.Stop(audioSource);
        }

        /// <summary>
        /// This method should not be used. When you want a music to be played over an other one,
        /// use the SFXSingletonPlayer to play the music you want played over the current one, as a sfx.
        /// </summary>
        /// <param name="music"></param>
        /// <param name="crossFade"></param>
        public void InterruptWithMusic(Music music, bool crossFade = true)
        {
            if (music == null)
                return;

            if (!sourcePlaying)
            {
                Play(music, crossFade);
                return;
            }

            if (coroutineInterruptCurrentMusic != null)
                StopCoroutine(coroutineInterruptCurrentMusic);
            coroutineInterruptCurrentMusic = StartCoroutine(InterruptCurrentMusic(music, crossFade));
        }
        protected IEnumerator InterruptCurrentMusic(Music newMusic, bool crossFade)
        {
            // Capture the old music and its position before Play replaces sourcePlaying and
            // currentMusic.
            Music oldMusic = currentMusic;
            float oldMusicTime = sourcePlaying.time;

            Play(newMusic, crossFade);

            if (newMusic.intro)
                yield return WaitWhileNotPaused(newMusic.intro.length);

            float crossFadeSeconds = crossFade ? crossFadeDuration / 1000f : 0f;
            // Resumes early by the fade length so the fade ends with the clip. Example: a 10 s
            // main clip with 500 ms resumes at 9.5 s.
            yield return WaitWhileNotPaused(newMusic.main.length - crossFadeSeconds);

            // The intro is skipped and playback resumes at the saved position. With a cross-fade,
            // the position goes on the incoming source.
            Internal_Play(oldMusic, crossFade, true);
            if (crossFade)
                sourceNext.time = oldMusicTime;
            else
                sourcePlaying.time = oldMusicTime;
        }

        public void ChangeMusicVolume(float volume)
        {
            AudioManager.Instance.ChangeGlobalMusicVolume(volume);
        }

        /// <summary>
        /// Sets the fX group's lowpass. 0 is low filtering, 22000 is basically
        /// no filtering.
        /// </summary>
        /// <param name="value"></param>
        public void LowPassMusic(float value)
        {
            if (currentMusic)
                currentMusic.audioMixerGroup.audioMixer.SetFloat("Lowpass", value);
        }
    }
}
