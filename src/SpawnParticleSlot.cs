/*
 * Spawns a particle instance as a child of this object in Awake and exposes it. ParticleInstance
 * is null before Awake.
 */
using UnityEngine;

public class SpawnParticleSlot : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particlePrefab;

    public ParticleSystem ParticleInstance { get; private set; }

    private void Awake()
    {
        ParticleInstance = Instantiate(_particlePrefab, transform);
    }
}
