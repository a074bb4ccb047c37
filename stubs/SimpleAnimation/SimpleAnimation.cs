// Stand-in for Unity's SimpleAnimation component (global namespace): clips added by name as states with weight,
// speed and time; Play, CrossFade (weights ramp over the fade on the frame loop) and Stop; a PlayableGraph with
// an AnimationPlayableOutput on the Animator. States keep their values; no pose is sampled.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

[RequireComponent(typeof(Animator))]
public class SimpleAnimation : MonoBehaviour
{
    public class State
    {
        internal bool enabled;
        internal float fadeTarget = -1f;
        internal float fadeSpeed;
        float m_Weight;

        internal State(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }

        public AnimationClip clip { get; }

        public float weight
        {
            get { return m_Weight; }
            set { m_Weight = value; fadeTarget = -1f; }
        }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        public float length => clip != null ? clip.length : 0f;

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void SetWeightKeepingFade(float w)
        {
            m_Weight = w;
        }
    }

    [SerializeField] AnimationClip m_Clip;
    [SerializeField] bool m_PlayAutomatically = true;
    [SerializeField] AnimatorCullingMode m_CullingMode = AnimatorCullingMode.CullUpdateTransforms;
    readonly List<State> m_States = new List<State>();
    PlayableGraph m_Graph;
    bool m_HasGraph;

    public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

    public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }

    /// <summary>
    /// The mode is only stored here and never reaches the Animator, whereas Unity's SimpleAnimation
    /// reads and writes the Animator's own culling mode.
    /// </summary>
    public AnimatorCullingMode cullingMode { get { return m_CullingMode; } set { m_CullingMode = value; } }

    public State this[string name] => GetState(name);

    void Awake()
    {
        EnsureGraph();
        if (m_Clip != null && GetState(m_Clip.name) == null) AddClip(m_Clip, m_Clip.name);
    }

    void Start()
    {
        if (m_PlayAutomatically && m_Clip != null) Play(m_Clip.name);
    }

    void EnsureGraph()
    {
        if (m_HasGraph) return;
        m_HasGraph = true;
        m_Graph = PlayableGraph.Create(name);
        AnimationPlayableOutput.Create(m_Graph, "Animation", GetComponent<Animator>());
    }

    public PlayableGraph GetGraph()
    {
        EnsureGraph();
        return m_Graph;
    }

    public State GetState(string stateName)
    {
        return m_States.Find(s => s.name == stateName);
    }

    public IEnumerable<State> GetStates()
    {
        return m_States.ToArray();
    }

    public void AddClip(AnimationClip clip, string newName)
    {
        if (clip == null || GetState(newName) != null) return;
        m_States.Add(new State(newName, clip));
    }

    // Plays the state at full weight and stops every other one; a state that was not playing starts from 0.
    public bool Play(string stateName)
    {
        State state = GetState(stateName);
        if (state == null) return false;
        foreach (State s in m_States)
        {
            if (s != state) StopState(s);
        }
        if (!state.enabled) state.time = 0f;
        state.enabled = true;
        state.weight = 1f;
        return true;
    }

    // Fades the state in to full weight and every other playing state out over fadeLength seconds.
    public void CrossFade(string stateName, float fadeLength)
    {
        State state = GetState(stateName);
        if (state == null) return;
        if (fadeLength <= 0f)
        {
            Play(stateName);
            return;
        }
        foreach (State s in m_States)
        {
            if (s == state || !s.enabled) continue;
            s.fadeTarget = 0f;
            s.fadeSpeed = 1f / fadeLength;
        }
        if (!state.enabled) state.time = 0f;
        state.enabled = true;
        state.fadeTarget = 1f;
        state.fadeSpeed = 1f / fadeLength;
    }

    public void Stop(string stateName)
    {
        State state = GetState(stateName);
        if (state != null) StopState(state);
    }

    public void Stop()
    {
        foreach (State s in m_States) StopState(s);
    }

    static void StopState(State s)
    {
        s.enabled = false;
        s.weight = 0f;
        s.time = 0f;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (State s in m_States)
        {
            if (!s.enabled) continue;
            s.time += s.speed * dt;
            if (s.fadeTarget < 0f) continue;
            float w = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeSpeed * dt);
            s.SetWeightKeepingFade(w);
            if (w == s.fadeTarget)
            {
                if (w == 0f) s.enabled = false;
                s.fadeTarget = -1f;
            }
        }
    }

    void OnDestroy()
    {
        if (m_HasGraph && m_Graph.IsValid()) m_Graph.Destroy();
    }
}
