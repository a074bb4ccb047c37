/*
 * Asset grouping two SFX fields for a character's voice.
 */
using ELRENOR;
using UnityEngine;

public class CharacterVoicePack : ScriptableObject
{
    [Header("SFX")]
    public SFX customerSelected;
    public SFX sendCustomerToStation;
}
