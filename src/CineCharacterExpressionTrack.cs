/*
 * Character track bound to a CharacterBehaviour that holds CineCharacterExpressionClip clips and
 * mixes them with a CineCharacterExpressionMixerBehaviour, one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.086f, 0.161f, 0.33f)]
[TrackClipType(typeof(CineCharacterExpressionClip))]
[TrackBindingType(typeof(CharacterBehaviour))]
public class CineCharacterExpressionTrack : CharacterTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCharacterExpressionMixerBehaviour>.Create(graph, inputCount);
    }
}
