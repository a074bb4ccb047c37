// Stand-in for UnityEngine.AnimationCurve (engine): sorted keys evaluated by Hermite interpolation with the keys' tangents, clamped outside the key range.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = value == null ? new List<Keyframe>() : new List<Keyframe>(value);
                SortKeys();
            }
        }

        public Keyframe this[int index] => m_Keys[index];

        public int length => m_Keys.Count;

        private void SortKeys()
        {
            m_Keys = m_Keys.OrderBy(k => k.time).ToList();
        }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index != -1)
            {
                SmoothTangents(index);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time)
            {
                index++;
            }
            if (index < m_Keys.Count && m_Keys[index].time == key.time)
            {
                return -1;
            }
            m_Keys.Insert(index, key);
            return index;
        }

        private void SmoothTangents(int index)
        {
            int count = m_Keys.Count;
            if (count < 2)
            {
                return;
            }
            float slope;
            if (index == 0)
            {
                slope = Slope(m_Keys[0], m_Keys[1]);
            }
            else if (index == count - 1)
            {
                slope = Slope(m_Keys[index - 1], m_Keys[index]);
            }
            else
            {
                slope = 0.5f * Slope(m_Keys[index - 1], m_Keys[index]) + 0.5f * Slope(m_Keys[index], m_Keys[index + 1]);
            }
            Keyframe k = m_Keys[index];
            k.inTangent = slope;
            k.outTangent = slope;
            m_Keys[index] = k;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx != 0f ? (b.value - a.value) / dx : 0f;
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1 || time <= m_Keys[0].time || float.IsNaN(time))
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[count - 1].time)
            {
                return m_Keys[count - 1].value;
            }
            int i = 1;
            while (m_Keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

    }
}
