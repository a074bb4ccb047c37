// Stand-in for UnityEngine.ParticleSystem, ParticleSystemRenderer and ParticleSystemStopBehavior (engine particles): simulates
// and draws nothing; keeps its play state and emission settings (Play/Stop/Pause act on child systems too when asked).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        internal bool m_Playing;
        internal bool m_Paused;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        internal MinMaxCurve m_RateOverDistance = new MinMaxCurve(0f);

        public bool isPlaying => m_Playing && !m_Paused;

        public EmissionModule emission => new EmissionModule(this);

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        // No particle is ever alive, so stopping emission stops the system at once either way.
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing) ps.m_Paused = true;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get => m_ParticleSystem.m_EmissionEnabled;
                set => m_ParticleSystem.m_EmissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => m_ParticleSystem.m_RateOverTime;
                set => m_ParticleSystem.m_RateOverTime = value;
            }

            public float rateOverTimeMultiplier
            {
                get => m_ParticleSystem.m_RateOverTime.constant;
                set => m_ParticleSystem.m_RateOverTime.constant = value;
            }

            public MinMaxCurve rateOverDistance
            {
                get => m_ParticleSystem.m_RateOverDistance;
                set => m_ParticleSystem.m_RateOverDistance = value;
            }
        }

        public struct MinMaxCurve
        {
            float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            public float constant { get => m_Constant; set => m_Constant = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
