/// <summary>
/// Which of the artifact-found puzzles (few or many chunks) an artifact uses.
/// </summary>
public enum ArtifactPuzzleComplexity
{
    Simple,
    Complex
}
