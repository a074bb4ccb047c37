// Stand-in for UnityEngine.Playables (engine): Playable, ScriptPlayable<T>, PlayableGraph, PlayableOutput, PlayableBehaviour,
// PlayableAsset, FrameData, PlayState. A graph keeps its playables, their inputs/weights/times and its outputs;
// Play/Stop/Destroy call the behaviours' OnGraphStart/OnBehaviourPlay/OnBehaviourPause/OnGraphStop/OnPlayableDestroy,
// Evaluate calls ProcessFrame on the playing playables under each output (inputs first), with the output's user data.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    /// <summary>
    /// Only weight and deltaTime are carried. Unity's FrameData also has effectiveWeight,
    /// effectiveSpeed, effectivePlayState, evaluationType and other fields, which are absent here.
    /// </summary>
    public struct FrameData
    {
        internal float m_Weight;
        internal float m_DeltaTime;

        public float weight => m_Weight;
        public float deltaTime => m_DeltaTime;

        internal FrameData(float weight, float deltaTime)
        {
            m_Weight = weight;
            m_DeltaTime = deltaTime;
        }
    }

    internal sealed class PlayableNode
    {
        internal GraphData graph;
        internal Type type;
        internal IPlayableBehaviour behaviour;
        internal object userObject;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal double time;
        internal double duration = double.MaxValue;
        internal double speed = 1.0;
        internal PlayState state = PlayState.Playing;
        internal float weight = 1f;
        internal int evaluated;
        internal bool destroyed;

        internal bool Valid => !destroyed && graph != null && graph.valid;

        internal void SetState(PlayState newState, FrameData info)
        {
            if (state == newState) return;
            state = newState;
            if (behaviour == null || !graph.playing) return;
            if (newState == PlayState.Playing) behaviour.OnBehaviourPlay(new Playable(this), info);
            else behaviour.OnBehaviourPause(new Playable(this), info);
        }

        internal void SetInputCount(int count)
        {
            while (inputs.Count < count)
            {
                inputs.Add(null);
                weights.Add(0f);
            }
            if (inputs.Count > count)
            {
                inputs.RemoveRange(count, inputs.Count - count);
                weights.RemoveRange(count, weights.Count - count);
            }
        }
    }

    internal sealed class OutputData
    {
        internal GraphData graph;
        internal Type type;
        internal string name;
        internal PlayableNode source;
        internal float weight = 1f;
        internal object userData;
        internal Object target;
        internal Object bindingKey;
    }

    internal sealed class GraphData
    {
        internal string name;
        internal bool valid = true;
        internal bool playing;
        internal IExposedPropertyTable resolver;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
        internal readonly List<OutputData> outputs = new List<OutputData>();
        int m_EvalCount;

        internal PlayableNode AddNode(Type type, int inputCount)
        {
            var node = new PlayableNode { graph = this, type = type };
            node.SetInputCount(inputCount);
            nodes.Add(node);
            return node;
        }

        internal void Play()
        {
            if (!valid || playing) return;
            playing = true;
            foreach (var n in nodes.ToArray())
                if (!n.destroyed && n.behaviour != null) n.behaviour.OnGraphStart(new Playable(n));
            foreach (var n in nodes.ToArray())
                if (!n.destroyed && n.behaviour != null && n.state == PlayState.Playing && playing)
                    n.behaviour.OnBehaviourPlay(new Playable(n), new FrameData(n.weight, 0f));
        }

        internal void Stop()
        {
            if (!playing) return;
            playing = false;
            foreach (var n in nodes.ToArray())
                if (!n.destroyed && n.behaviour != null && n.state == PlayState.Playing)
                    n.behaviour.OnBehaviourPause(new Playable(n), new FrameData(n.weight, 0f));
            foreach (var n in nodes.ToArray())
                if (!n.destroyed && n.behaviour != null) n.behaviour.OnGraphStop(new Playable(n));
        }

        internal void Destroy()
        {
            if (!valid) return;
            Stop();
            foreach (var n in nodes.ToArray()) DestroyNode(n);
            valid = false;
            nodes.Clear();
            outputs.Clear();
        }

        internal void DestroyNode(PlayableNode n)
        {
            if (n.destroyed) return;
            n.destroyed = true;
            n.behaviour?.OnPlayableDestroy(new Playable(n));
        }

        internal void Evaluate(float deltaTime, bool advanceTime)
        {
            if (!valid) return;
            m_EvalCount++;
            foreach (var o in outputs.ToArray())
                if (o.source != null && !o.source.destroyed) Process(o.source, o.weight, deltaTime, advanceTime, o.userData);
        }

        void Process(PlayableNode node, float weight, float deltaTime, bool advanceTime, object playerData)
        {
            if (node.destroyed || node.state != PlayState.Playing || node.evaluated == m_EvalCount) return;
            node.evaluated = m_EvalCount;
            node.weight = weight;
            if (advanceTime) node.time += deltaTime * node.speed;
            for (int i = 0; i < node.inputs.Count; i++)
                if (node.inputs[i] != null) Process(node.inputs[i], node.weights[i] * weight, deltaTime, advanceTime, playerData);
            node.behaviour?.ProcessFrame(new Playable(node), new FrameData(weight, deltaTime), playerData);
        }
    }

    public struct PlayableHandle
    {
        internal PlayableNode m_Node;

        internal PlayableHandle(PlayableNode node)
        {
            m_Node = node;
        }

        public static PlayableHandle Null => default(PlayableHandle);

        public bool IsValid() => m_Node != null && m_Node.Valid;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode m_Node;

        internal Playable(PlayableNode node)
        {
            m_Node = node;
        }

        public Playable(PlayableHandle handle)
        {
            m_Node = handle.m_Node;
        }

        public static Playable Null => default(Playable);

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            if (!graph.IsValid()) return Null;
            return new Playable(graph.m_Data.AddNode(typeof(Playable), inputCount));
        }

        public PlayableHandle GetHandle() => new PlayableHandle(m_Node);

        public bool IsPlayableOfType<T>() where T : struct, IPlayable => m_Node != null && m_Node.type == typeof(T);

        public bool Equals(Playable other) => m_Node == other.m_Node;

        public override bool Equals(object obj) => obj is Playable p && Equals(p);

        public override int GetHashCode() => m_Node != null ? m_Node.GetHashCode() : 0;
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode m_Node;

        internal ScriptPlayable(PlayableNode node)
        {
            m_Node = node;
        }

        public static ScriptPlayable<T> Null => default(ScriptPlayable<T>);

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, null, inputCount);
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            if (!graph.IsValid()) return Null;
            T instance = template == null ? new T() : template is ICloneable c ? (T)c.Clone() : template;
            var node = graph.m_Data.AddNode(typeof(ScriptPlayable<T>), inputCount);
            node.behaviour = instance;
            instance.OnPlayableCreate(new Playable(node));
            return new ScriptPlayable<T>(node);
        }

        public T GetBehaviour() => m_Node?.behaviour as T;

        public PlayableHandle GetHandle() => new PlayableHandle(m_Node);

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.m_Node);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            var node = playable.m_Node;
            if (node != null && node.Valid && !(node.behaviour is T))
                throw new InvalidCastException("Can't set handle: the playable is not a ScriptPlayable<" + typeof(T).Name + ">");
            return new ScriptPlayable<T>(node);
        }

        public bool Equals(ScriptPlayable<T> other) => m_Node == other.m_Node;

        public override bool Equals(object obj) => obj is ScriptPlayable<T> p && Equals(p);

        public override int GetHashCode() => m_Node != null ? m_Node.GetHashCode() : 0;
    }

    public static class PlayableExtensions
    {
        static PlayableNode N<U>(U playable) where U : struct, IPlayable => playable.GetHandle().m_Node;

        static PlayableNode Valid<U>(U playable) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null || !n.Valid) throw new InvalidOperationException("This method cannot be called on a null or destroyed Playable.");
            return n;
        }

        public static bool IsNull<U>(this U playable) where U : struct, IPlayable => N(playable) == null;

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();

        public static void Destroy<U>(this U playable) where U : struct, IPlayable
        {
            var n = Valid(playable);
            n.graph.DestroyNode(n);
            n.graph.nodes.Remove(n);
        }

        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => new PlayableGraph(Valid(playable).graph);

        public static PlayState GetPlayState<U>(this U playable) where U : struct, IPlayable => Valid(playable).state;

        public static void Play<U>(this U playable) where U : struct, IPlayable
        {
            var n = Valid(playable);
            n.SetState(PlayState.Playing, new FrameData(n.weight, 0f));
        }

        public static void Pause<U>(this U playable) where U : struct, IPlayable
        {
            var n = Valid(playable);
            n.SetState(PlayState.Paused, new FrameData(n.weight, 0f));
        }

        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable => Valid(playable).speed;

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable => Valid(playable).speed = value;

        public static double GetTime<U>(this U playable) where U : struct, IPlayable => Valid(playable).time;

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable => Valid(playable).time = value;

        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => Valid(playable).duration;

        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable => Valid(playable).duration = value;

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => Valid(playable).inputs.Count;

        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable => Valid(playable).SetInputCount(value);

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var n = Valid(playable);
            return inputPort >= 0 && inputPort < n.inputs.Count ? new Playable(n.inputs[inputPort]) : Playable.Null;
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var n = Valid(playable);
            return inputIndex >= 0 && inputIndex < n.weights.Count ? n.weights[inputIndex] : 0f;
        }

        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            var n = Valid(playable);
            if (inputIndex >= 0 && inputIndex < n.weights.Count) n.weights[inputIndex] = weight;
        }

        /// <summary>
        /// sourceOutputIndex is ignored because a node here has a single output. In Unity a
        /// playable can have several output ports, set with SetOutputCount.
        /// </summary>
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var n = Valid(playable);
            if (inputIndex >= n.inputs.Count) n.SetInputCount(inputIndex + 1);
            n.inputs[inputIndex] = N(sourcePlayable);
            n.weights[inputIndex] = weight;
        }

        /// <summary>
        /// sourceOutputIndex is ignored here too, as in ConnectInput.
        /// </summary>
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight = 0f)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var n = Valid(playable);
            n.inputs.Add(N(sourcePlayable));
            n.weights.Add(weight);
            return n.inputs.Count - 1;
        }

        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var n = Valid(playable);
            if (inputPort >= 0 && inputPort < n.inputs.Count) n.inputs[inputPort] = null;
        }
    }

    public struct PlayableGraph
    {
        internal GraphData m_Data;

        internal PlayableGraph(GraphData data)
        {
            m_Data = data;
        }

        public static PlayableGraph Create() => Create(null);

        public static PlayableGraph Create(string name) => new PlayableGraph(new GraphData { name = name });

        public bool IsValid() => m_Data != null && m_Data.valid;

        public bool IsPlaying() => IsValid() && m_Data.playing;

        public void Play() => m_Data?.Play();

        public void Stop() => m_Data?.Stop();

        public void Destroy() => m_Data?.Destroy();

        public void Evaluate() => Evaluate(0f);

        public void Evaluate(float deltaTime) => m_Data?.Evaluate(deltaTime, true);

        public IExposedPropertyTable GetResolver() => m_Data?.resolver;

        public void SetResolver(IExposedPropertyTable resolver)
        {
            if (m_Data != null) m_Data.resolver = resolver;
        }

        public int GetOutputCountByType<T>() where T : struct, IPlayableOutput
        {
            return IsValid() ? m_Data.outputs.FindAll(o => o.type == typeof(T)).Count : 0;
        }

        public PlayableOutput GetOutputByType<T>(int index) where T : struct, IPlayableOutput
        {
            if (!IsValid()) return PlayableOutput.Null;
            var list = m_Data.outputs.FindAll(o => o.type == typeof(T));
            return index >= 0 && index < list.Count ? new PlayableOutput(list[index]) : PlayableOutput.Null;
        }

        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var d = destination.GetHandle().m_Node;
            if (d == null || !d.Valid || source.GetHandle().m_Node == null) return false;
            destination.ConnectInput(destinationInputPort, source, sourceOutputPort, d.weights.Count > destinationInputPort ? d.weights[destinationInputPort] : 0f);
            return true;
        }

        public void Disconnect<U>(U input, int inputPort) where U : struct, IPlayable => input.DisconnectInput(inputPort);

        internal OutputData AddOutput(Type type, string name)
        {
            var o = new OutputData { graph = m_Data, type = type, name = name };
            m_Data.outputs.Add(o);
            return o;
        }
    }

    public struct PlayableOutputHandle
    {
        internal OutputData m_Data;

        internal PlayableOutputHandle(OutputData data)
        {
            m_Data = data;
        }

        public static PlayableOutputHandle Null => default(PlayableOutputHandle);

        public bool IsValid() => m_Data != null && m_Data.graph != null && m_Data.graph.valid;
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public struct PlayableOutput : IPlayableOutput, IEquatable<PlayableOutput>
    {
        internal OutputData m_Data;

        internal PlayableOutput(OutputData data)
        {
            m_Data = data;
        }

        public PlayableOutput(PlayableOutputHandle handle)
        {
            m_Data = handle.m_Data;
        }

        public static PlayableOutput Null => default(PlayableOutput);

        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(m_Data);

        public bool IsPlayableOutputOfType<T>() where T : struct, IPlayableOutput => m_Data != null && m_Data.type == typeof(T);

        public bool Equals(PlayableOutput other) => m_Data == other.m_Data;

        public override bool Equals(object obj) => obj is PlayableOutput o && Equals(o);

        public override int GetHashCode() => m_Data != null ? m_Data.GetHashCode() : 0;
    }

    public struct ScriptPlayableOutput : IPlayableOutput
    {
        internal OutputData m_Data;

        internal ScriptPlayableOutput(OutputData data)
        {
            m_Data = data;
        }

        public static ScriptPlayableOutput Null => default(ScriptPlayableOutput);

        public static ScriptPlayableOutput Create(PlayableGraph graph, string name)
        {
            return graph.IsValid() ? new ScriptPlayableOutput(graph.AddOutput(typeof(ScriptPlayableOutput), name)) : Null;
        }

        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(m_Data);

        public static implicit operator PlayableOutput(ScriptPlayableOutput output) => new PlayableOutput(output.m_Data);

        public static explicit operator ScriptPlayableOutput(PlayableOutput output)
        {
            if (output.m_Data != null && output.m_Data.type != typeof(ScriptPlayableOutput)) throw new InvalidCastException("Can't convert PlayableOutput to ScriptPlayableOutput.");
            return new ScriptPlayableOutput(output.m_Data);
        }
    }

    public static class PlayableOutputExtensions
    {
        static OutputData D<U>(U output) where U : struct, IPlayableOutput
        {
            var d = output.GetHandle().m_Data;
            if (d == null || !output.GetHandle().IsValid()) throw new InvalidOperationException("This method cannot be called on a null or destroyed PlayableOutput.");
            return d;
        }

        public static bool IsOutputNull<U>(this U output) where U : struct, IPlayableOutput => output.GetHandle().m_Data == null;

        public static bool IsOutputValid<U>(this U output) where U : struct, IPlayableOutput => output.GetHandle().IsValid();

        public static float GetWeight<U>(this U output) where U : struct, IPlayableOutput => D(output).weight;

        public static void SetWeight<U>(this U output, float value) where U : struct, IPlayableOutput => D(output).weight = value;

        public static Playable GetSourcePlayable<U>(this U output) where U : struct, IPlayableOutput => new Playable(D(output).source);

        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            D(output).source = value.GetHandle().m_Node;
        }

        public static object GetUserData<U>(this U output) where U : struct, IPlayableOutput => D(output).userData;

        public static void SetUserData<U>(this U output, object value) where U : struct, IPlayableOutput => D(output).userData = value;
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        // Not in Unity's PlayableBehaviour: src calls FindObjectOfType<T>() unqualified from PlayableBehaviour subclasses.
        protected static T FindObjectOfType<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }
    }

    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    [Serializable]
    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => double.PositiveInfinity;
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool idValid);
                if (idValid) return value as T;
            }
            return defaultValue as T;
        }
    }
}

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
        void ClearReferenceValue(PropertyName id);
    }

    // Stand-in for UnityEngine.PropertyName: a name identified by its hash (Animator.StringToHash), as used by ExposedReference.
    [Serializable]
    public struct PropertyName : IEquatable<PropertyName>
    {
        internal int id;
        internal string m_Name;

        public PropertyName(string name)
        {
            id = string.IsNullOrEmpty(name) ? 0 : Animator.StringToHash(name);
            m_Name = name;
        }

        public PropertyName(int id)
        {
            this.id = id;
            m_Name = null;
        }

        public static bool IsNullOrEmpty(PropertyName prop) => prop.id == 0;

        public static implicit operator PropertyName(string name) => new PropertyName(name);

        public static implicit operator PropertyName(int id) => new PropertyName(id);

        public static bool operator ==(PropertyName lhs, PropertyName rhs) => lhs.id == rhs.id;

        public static bool operator !=(PropertyName lhs, PropertyName rhs) => lhs.id != rhs.id;

        public bool Equals(PropertyName other) => id == other.id;

        public override bool Equals(object other) => other is PropertyName p && p.id == id;

        public override int GetHashCode() => id;

        public override string ToString() => m_Name ?? ("Unknown:" + id);
    }
}
