/// <summary>
/// Five minigame kinds; DigGame is first, so it is the default value.
/// </summary>
public enum OptionalArtifactReactionMinigameType
{
    DigGame,
    Documentation,
    MeasurementTape,
    CleaningWash,
    CleaningBrush
}
