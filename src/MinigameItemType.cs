/// <summary>
/// Minigame item kinds with None first, so a default value is None.
/// </summary>
public enum MinigameItemType
{
    None,

    GrindHerbsBranches,
    GrindHerbsRoots,
    GrindHerbsBark,

    WashingClothsBlue
}
