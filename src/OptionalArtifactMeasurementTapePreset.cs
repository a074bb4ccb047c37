/*
 * Preset type for the measuring-tape minigame; it adds nothing to MiniGamePreset.
 */
using ELRENOR;
using UnityEngine;

public class OptionalArtifactMeasurementTapePreset : MiniGamePreset
{
}
