/*
 * Closes the generic UDictionary over reaction minigame types and MiniGame as a serializable type.
 */
using System;
using MiveRix;

[Serializable]
public class OptionalMinigameDict : UDictionary<OptionalArtifactReactionMinigameType, MiniGame>
{
}
