/*
 * Plays every child particle system when the object is taken from the pool and stops them when it
 * is returned. The array of systems is looked up once and then cached.
 */
using ELRENOR;
using UnityEngine;

public class ParticleVFX : AutoDespawnPoolableMono
{
    ParticleSystem[] _particles;

    public ParticleSystem[] Particles
    {
        get
        {
            if (_particles == null)
                _particles = GetComponentsInChildren<ParticleSystem>();

            if (_particles == null)
            {
                _particles = new ParticleSystem[1];
                _particles[0] = GetComponent<ParticleSystem>();
            }

            return _particles;
        }
    }

    /// <summary>
    /// Stops all systems on first start, so a freshly created instance stays silent until it is
    /// spawned.
    /// </summary>
    public void Start()
    {
        OnDespawn();
    }

    public override void OnSpawn()
    {
        for (int i = 0; i < Particles.Length; i++)
        {
            Particles[i].Play();
        }
    }

    public override void OnDespawn()
    {
        for (int i = 0; i < Particles.Length; i++)
            Particles[i].Stop();
    }

}
