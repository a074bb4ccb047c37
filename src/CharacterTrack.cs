/*
 * Base for timeline tracks whose binding must be a CharacterBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackBindingType(typeof(CharacterBehaviour))]
public abstract class CharacterTrack : CustomTrack
{
}
