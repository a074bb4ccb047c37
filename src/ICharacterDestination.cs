/*
 * Contract for a destination that gives the anchor point nearest a given character, and exposes a
 * name.
 */
using UnityEngine;

public interface ICharacterDestination
{
    AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character);

    string name
    {
        get;
    }
}
