/*
 * Data asset for one character type: body and head meshes with their materials, an eye offset, a
 * child flag, and outfit lists for each slot.
 */
using UnityEngine;

public class Archetype : ScriptableObject
{
    public Mesh body;
    public Material bodyMaterial;
    public Mesh head;
    public Material headMaterial;
    public Vector3 eyeOffset;
    public bool child;
    public Outfit[] hats;
    public Outfit[] hair;
    public Outfit[] props;
    public Outfit[] ups;
    public Outfit[] downs;
    public Outfit[] shoes;
}
