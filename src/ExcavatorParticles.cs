/*
 * Exposes particle controls named for animation events: stab plays one system, while drag and drop
 * each start and stop their own.
 */
using UnityEngine;

public class ExcavatorParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _stab;

    [SerializeField]
    private ParticleSystem _drag;
    [SerializeField]
    private ParticleSystem _drop;

    public void AnimEventStab () => _stab.Play();
    public void AnimEventDragStart () => _drag.Play();
    /// <summary>
    /// StopEmitting, with children included, lets particles already alive finish instead of
    /// clearing them.
    /// </summary>
    public void AnimEventDragStop () => _drag.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    public void AnimEventDropStart () => _drop.Play();
    public void AnimEventDropStop () => _drop.Stop(true, ParticleSystemStopBehavior.StopEmitting);
}
