// Game enum (was missing from the tree): cinematic kinds, with the values of
// CineDirectorController.eCinematicToPlay (compared as ints).
public enum ECinematic
{
    NONE = 0,
    INTRO = 1,
    OUTRO = 2
}
