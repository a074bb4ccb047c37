// Stand-in for UnityEngine.AnimationClip, AnimationEvent and the legacy Animation component (engine). A clip has a name, a
// length and events (set by the host); nothing is sampled. Events are sent to the MonoBehaviours of the animated GameObject
// when play time passes them (Animator states and the Animation component).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Settable here so a host can give the clip its duration (Unity derives it from the curves).
        public float length { get; set; }

        // Settable here so a host can make the clip loop (Unity reads it from the clip settings).
        public bool isLooping { get; set; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set
            {
                m_Events.Clear();
                if (value != null) m_Events.AddRange(value);
                m_Events.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public void SampleAnimation(GameObject go, float time)
        {
        }

        // Sends the events whose time lies in (from, to], both in seconds of unbounded play time.
        internal void FireEvents(GameObject go, float from, float to, AnimatorStateInfo stateInfo, AnimatorClipInfo clipInfo)
        {
            if (m_Events.Count == 0 || go == null || to <= from) return;
            if (!isLooping || length <= 0f)
            {
                foreach (var e in m_Events.ToArray())
                    if ((e.time > from || (from <= 0f && e.time == 0f)) && e.time <= to) Send(go, e, stateInfo, clipInfo);
                return;
            }
            int firstLoop = (int)Math.Floor(from / length);
            int lastLoop = (int)Math.Floor(to / length);
            for (int loop = firstLoop; loop <= lastLoop; loop++)
                foreach (var e in m_Events.ToArray())
                {
                    float t = loop * length + e.time;
                    if ((t > from || (from <= 0f && t == 0f)) && t <= to) Send(go, e, stateInfo, clipInfo);
                }
        }

        static void Send(GameObject go, AnimationEvent e, AnimatorStateInfo stateInfo, AnimatorClipInfo clipInfo)
        {
            if (string.IsNullOrEmpty(e.functionName)) return;
            e.animatorStateInfo = stateInfo;
            e.animatorClipInfo = clipInfo;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null || !mb.isActiveAndEnabled) continue;
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = null;
                    foreach (var candidate in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                        if (candidate.Name == e.functionName && candidate.GetParameters().Length <= 1) { m = candidate; break; }
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    object arg = null;
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        if (pt == typeof(AnimationEvent)) arg = e;
                        else if (pt == typeof(float)) arg = e.floatParameter;
                        else if (pt == typeof(int) || pt.IsEnum) arg = pt.IsEnum ? Enum.ToObject(pt, e.intParameter) : e.intParameter;
                        else if (pt == typeof(string)) arg = e.stringParameter;
                        else if (typeof(Object).IsAssignableFrom(pt)) arg = pt.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
                        else break;
                    }
                    m.Invoke(mb, ps.Length == 1 ? new[] { arg } : null);
                    break;
                }
            }
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        internal AnimatorStateInfo animatorStateInfo;
        internal AnimatorClipInfo animatorClipInfo;

        public AnimationEvent()
        {
        }
    }

    // Legacy Animation component: plays its clip (time runs on the frame loop, events are sent, it stops at the clip's end
    // unless the clip loops).
    public class Animation : Behaviour
    {
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Started;

        public AnimationClip clip;
        public bool playAutomatically = true;

        public bool isPlaying => m_Playing;

        public bool Play()
        {
            if (clip == null) return false;
            m_Time = 0f;
            m_Playing = true;
            return true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        internal override void EngineOnEnable()
        {
            if (!m_Started && playAutomatically) Play();
            m_Started = true;
        }

        internal override void EngineUpdate()
        {
            if (!m_Playing || clip == null) return;
            float from = m_Time;
            m_Time += Time.deltaTime;
            clip.FireEvents(gameObject, from, m_Time, default(AnimatorStateInfo), new AnimatorClipInfo(clip, 1f));
            if (!clip.isLooping && m_Time >= clip.length) m_Playing = false;
        }
    }
}
