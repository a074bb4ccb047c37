/// <summary>
/// Cinematic kinds, with the values of CineDirectorController.eCinematicToPlay (compared as ints).
/// </summary>
public enum ECinematic
{
    NONE = 0,
    INTRO = 1,
    OUTRO = 2
}
