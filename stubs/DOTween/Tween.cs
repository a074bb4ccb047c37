// Stand-in for DOTween (DG.Tweening): the tween types (Tween, Tweener, Sequence), the callback and value
// delegates, Ease and RotateMode. A tween interpolates its value over the frame loop's time with its ease
// (driven by TweenRunner), then calls OnComplete and is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        InOutCubic
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal float duration;
        internal float elapsed;
        internal bool unscaled;
        internal bool relative;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool active = true;
        internal bool started;
        internal bool inSequence;

        public bool IsActive()
        {
            return active;
        }

        public float Duration()
        {
            return duration;
        }

        public float Elapsed()
        {
            return elapsed;
        }

        // Jumps to the end value, calls OnComplete and kills the tween.
        public void Complete()
        {
            if (!active) return;
            Goto(duration);
            Finish();
        }

        internal void Advance(float dt)
        {
            if (!active) return;
            elapsed += dt;
            Goto(Mathf.Min(elapsed, duration));
            if (active && elapsed >= duration) Finish();
        }

        internal void Finish()
        {
            active = false;
            onComplete?.Invoke();
        }

        internal float Eased(float t)
        {
            if (easeCurve != null && easeCurve.length > 0)
            {
                float len = easeCurve[easeCurve.length - 1].time;
                return easeCurve.Evaluate(len * t);
            }
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                default: return -t * (t - 2f);
            }
        }

        // Sets the tweened value for a time between 0 and duration; the first call captures the start value.
        internal abstract void Goto(float time);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Core.DOGetter<T> getter;
        readonly Core.DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, T> adjust;
        readonly UnityEngine.Object target;
        readonly bool hasTarget;
        readonly T endValue;
        T from;
        T to;

        // add: start + endValue for SetRelative; adjust: turns (start, end) into the end actually reached
        // (shortest rotation); target: the tween dies with it.
        internal ValueTweener(Core.DOGetter<T> getter, Core.DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add = null, Func<T, T, T> adjust = null, UnityEngine.Object target = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Mathf.Max(0f, duration);
            this.lerp = lerp;
            this.add = add;
            this.adjust = adjust;
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            TweenRunner.Add(this);
        }

        internal override void Goto(float time)
        {
            if (hasTarget && target == null)
            {
                active = false;
                return;
            }
            if (!started)
            {
                started = true;
                from = getter();
                to = relative && add != null ? add(from, endValue) : endValue;
                if (adjust != null) to = adjust(from, to);
            }
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            setter(lerp(from, to, Eased(t)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        readonly List<float> starts = new List<float>();

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenRunner.Add(this);
        }

        // Appends the tween at the end of the sequence; the sequence now plays it. Appending to a sequence
        // that has already played to its end makes it play the new part.
        public Sequence Append(Tween t)
        {
            if (t == null) return this;
            TweenRunner.Remove(t);
            t.inSequence = true;
            starts.Add(duration);
            items.Add(t);
            duration += t.duration;
            if (!active)
            {
                active = true;
                TweenRunner.Add(this);
            }
            return this;
        }

        // Appends a wait: what is appended next starts that much later.
        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Goto(float time)
        {
            started = true;
            float position = duration > 0f ? Eased(Mathf.Clamp01(time / duration)) * duration : time;
            for (int i = 0; i < items.Count; i++)
            {
                Tween t = items[i];
                if (!t.active || position < starts[i]) continue;
                float local = Mathf.Min(position - starts[i], t.duration);
                t.elapsed = local;
                t.Goto(local);
                if (t.active && local >= t.duration) t.Finish();
            }
        }
    }

    // The engine-side driver: a hidden DontDestroyOnLoad object whose Update advances every running tween by
    // Time.deltaTime, or by Time.unscaledDeltaTime for tweens set with SetUpdate(true). Created with the first tween.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner s_Instance;
        static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (s_Instance == null)
            {
                s_Tweens.Clear();
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<TweenRunner>();
            }
            if (!s_Tweens.Contains(t)) s_Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        void Update()
        {
            var running = s_Tweens.ToArray();
            foreach (var t in running)
            {
                if (t.active) t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
                s_Tweens.Clear();
            }
        }
    }
}
