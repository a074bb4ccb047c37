/*
 * Asset holding the eye materials that CharacterGenerator picks from by index.
 */
using UnityEngine;

public class EyesColoursPalette : ScriptableObject
{
    public Material[] eyesColours;
}
