/*
 * Asset pairing one outfit mesh with its material for a slot.
 */
using UnityEngine;

public class Outfit : ScriptableObject
{
    public Mesh mesh;
    public Material material;
}
