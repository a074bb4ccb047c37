// Stand-in for UnityEngine.AudioClip and UnityEngine.AudioSource (engine audio): plays no sound; an AudioSource keeps its
// settings and its play state, and its time advances while playing (unscaled time times pitch), looping or stopping at the clip's end.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal int m_Samples;
        internal int m_Channels;
        internal int m_Frequency;

        AudioClip()
        {
        }

        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        // Hosts make clips this way, as in Unity (the clip holds no sample data here).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        internal AudioClip m_Clip;
        internal AudioMixerGroup m_Output;
        internal float m_Volume = 1f;
        internal float m_Pitch = 1f;
        internal float m_PanStereo;
        internal bool m_Loop;
        internal bool m_PlayOnAwake = true;
        internal bool m_Playing;
        internal bool m_Paused;
        internal float m_Time;
        internal int m_PlayFrame = -1;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (ReferenceEquals(m_Clip, value)) return;
                Stop();
                m_Clip = value;
            }
        }

        public AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isPlaying => m_Playing && !m_Paused;

        public float time
        {
            get { return m_Clip != null ? m_Time : 0f; }
            set
            {
                if (m_Clip == null) return;
                m_Time = Mathf.Clamp(value, 0f, m_Clip.length);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
            m_PlayFrame = Time.frameCount;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        internal override void EngineOnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        internal override void EngineOnDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (!m_Playing || m_Paused || m_Clip == null || Time.frameCount == m_PlayFrame) return;
            float length = m_Clip.length;
            // Negative pitch still moves time forward here, while Unity plays the clip backwards.
            m_Time += Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            if (m_Time < length) return;
            if (m_Loop && length > 0f) m_Time %= length;
            else Stop();
        }
    }
}
