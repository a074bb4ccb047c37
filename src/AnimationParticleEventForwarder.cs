/*
 * Spawns the particle prefab of the service ordered by the occupant of the parent character's
 * current station, at that station's effect anchor. Nothing spawns if the anchor has no points or
 * the service has no prefab.
 */
using UnityEngine;

public class AnimationParticleEventForwarder : MonoBehaviour
{
    private CharacterBehaviour _char;

    private void Awake()
    {
        // Looked up once; ParticleFX then expects this character and its current station to exist.
        _char = GetComponentInParent<CharacterBehaviour>();
    }

    public void ParticleFX()
    {
        AnchorReference anchorReference = _char.currentStation.FxParticlePoint;
        Anchor anchor = anchorReference.GetAnchor();
        if (anchor == null || anchor.points.Count == 0)
            return;

        Service treatment = _char.currentStation.GetOccupant()?.currentOrder?.service;
        if (treatment == null || treatment.FxParticles == null)
            return;

        Instantiate(treatment.FxParticles, anchorReference.WorldPosition, Quaternion.identity);
    }
}
