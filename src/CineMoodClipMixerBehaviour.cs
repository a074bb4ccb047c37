/*
 * Mixer with no logic of its own; it only serves as the mood track's mixer.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

public class CineMoodClipMixerBehaviour : PlayableBehaviour
{
}
