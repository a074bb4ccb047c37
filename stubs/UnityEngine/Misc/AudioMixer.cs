// Stand-in for UnityEngine.Audio (AudioMixer, AudioMixerGroup, AudioMixerSnapshot): mixes nothing; a mixer keeps the parameter
// values set on it and the snapshot last transitioned to. Hosts make groups and snapshots with their (mixer, name) constructors.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        internal AudioMixerSnapshot m_CurrentSnapshot;

        /// <summary>
        /// Stores any non-empty name and returns true. Unity returns false for a parameter the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            m_Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && m_Parameters.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return m_Snapshots.Find(s => s != null && s.name == name);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixer m_Mixer;

        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            m_Mixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer => m_Mixer;
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer m_Mixer;

        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            m_Mixer = mixer;
            this.name = name;
            mixer?.m_Snapshots.Add(this);
        }

        public void TransitionTo(float timeToReach)
        {
            if (m_Mixer != null) m_Mixer.m_CurrentSnapshot = this;
        }
    }
}
