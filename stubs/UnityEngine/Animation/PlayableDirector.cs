// Stand-in for UnityEngine.Playables.PlayableDirector (engine): plays a PlayableAsset on the frame loop. Play builds the graph
// (for a TimelineAsset: a mixer per output track from CreateTrackMixer, one playable per clip from CreatePlayable), then each
// frame time advances by Time.deltaTime, clips are switched on/off by time and the track mixers get ProcessFrame with the
// track's binding. At the end (wrap mode None) it stops: OnBehaviourPause, OnGraphStop, OnPlayableDestroy, time back to 0, `stopped`.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        PlayableAsset m_Asset;
        // Runtime state is not copied by Instantiate.
        [NonSerialized] PlayableGraph m_Graph;
        [NonSerialized] TimelinePlayable m_Timeline;
        [NonSerialized] double m_Time;
        [NonSerialized] PlayState m_State = PlayState.Paused;
        [NonSerialized] bool m_EvaluateWithoutAdvance;
        [NonSerialized] bool m_AwakeDone;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        readonly Dictionary<PropertyName, Object> m_References = new Dictionary<PropertyName, Object>();

        public bool playOnAwake = true;

        [field: NonSerialized] public event Action<PlayableDirector> played;
        [field: NonSerialized] public event Action<PlayableDirector> paused;
        [field: NonSerialized] public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return m_Asset; }
            set
            {
                if (ReferenceEquals(m_Asset, value)) return;
                bool wasPlaying = m_Graph.IsValid() && m_State == PlayState.Playing;
                DestroyGraph();
                m_Asset = value;
                if (wasPlaying) Play();
            }
        }

        public double time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public double duration => m_Asset != null ? m_Asset.duration : 0.0;

        public PlayState state => m_State;

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (m_State == PlayState.Playing && m_Graph.IsValid()) return;
            if (!m_Graph.IsValid())
            {
                if (m_Asset == null) return;
                BuildGraph();
                m_EvaluateWithoutAdvance = true;
            }
            m_State = PlayState.Playing;
            m_Graph.Play();
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (m_State != PlayState.Playing) return;
            m_State = PlayState.Paused;
            m_Graph.Stop();
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (m_State == PlayState.Paused && m_Graph.IsValid()) Play();
        }

        public void Stop()
        {
            if (!m_Graph.IsValid())
            {
                m_State = PlayState.Paused;
                return;
            }
            DestroyGraph();
            stopped?.Invoke(this);
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (ReferenceEquals(key, null)) return;
            m_Bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            return !ReferenceEquals(key, null) && m_Bindings.TryGetValue(key, out Object value) ? value : null;
        }

        public void SetReferenceValue(PropertyName id, Object value)
        {
            m_References[id] = value;
        }

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = m_References.TryGetValue(id, out Object value);
            return value;
        }

        public void ClearReferenceValue(PropertyName id)
        {
            m_References.Remove(id);
        }

        void BuildGraph()
        {
            m_Graph = PlayableGraph.Create(name);
            m_Graph.SetResolver(this);
            Playable root = m_Asset.CreatePlayable(m_Graph, gameObject);
            m_Timeline = root.m_Node?.behaviour as TimelinePlayable;
            if (m_Timeline == null && root.IsValid())
            {
                var output = ScriptPlayableOutput.Create(m_Graph, name);
                output.SetSourcePlayable(root);
            }
        }

        void DestroyGraph()
        {
            if (m_Graph.IsValid()) m_Graph.Destroy();
            m_Graph = default(PlayableGraph);
            m_Timeline = null;
            m_Time = 0.0;
            m_State = PlayState.Paused;
        }

        internal override void EngineOnEnable()
        {
            if (m_AwakeDone) return;
            m_AwakeDone = true;
            if (playOnAwake && m_Asset != null) Play();
        }

        internal override void EngineOnDestroy()
        {
            if (m_Graph.IsValid()) m_Graph.Destroy();
            m_Graph = default(PlayableGraph);
        }

        internal override void EngineUpdate()
        {
            if (m_State != PlayState.Playing || !m_Graph.IsValid()) return;
            float dt = Time.deltaTime;
            if (m_EvaluateWithoutAdvance) m_EvaluateWithoutAdvance = false;
            else m_Time += dt;
            // There is no extrapolationMode here. Reaching the duration always stops, as
            // DirectorWrapMode.None does in Unity; Hold and Loop are not imitated.
            if (m_Time >= duration)
            {
                m_Timeline?.Activate(m_Time, dt);
                Stop();
                return;
            }
            m_Timeline?.Activate(m_Time, dt);
            foreach (var o in m_Graph.m_Data.outputs)
                if (!ReferenceEquals(o.bindingKey, null)) o.userData = GetGenericBinding(o.bindingKey);
            m_Graph.m_Data.Evaluate(dt, m_Timeline == null);
        }
    }
}
