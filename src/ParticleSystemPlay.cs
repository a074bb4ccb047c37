/*
 * Exposes Play and Stop for the ParticleSystem on this GameObject, optionally including its
 * children.
 */
using UnityEngine;

public class ParticleSystemPlay : MonoBehaviour
{
    public void Play(bool withChildren = true)
    {
        GetComponent<ParticleSystem>().Play(withChildren);
    }

    public void Stop(bool withChildren = true)
    {
        GetComponent<ParticleSystem>().Stop(withChildren);
    }
}
