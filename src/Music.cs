/*
 * Asset pairing an intro clip and a main clip with a mixer group and playback settings; the
 * inspector ranges bound those values.
 */
using UnityEngine;
using UnityEngine.Audio;


public class Music : ScriptableObject
{
    public AudioClip intro;
    public AudioClip main;

    [Space(6)] public AudioMixerGroup audioMixerGroup;
    [Space(6)] public bool loop;
    [Range(-1, 1)] public float panStereo;
    [Range(0f, 1f)] public float volume = 1f;
    [Range(0.05f, 10f)] public float pitch = 1f;
}
