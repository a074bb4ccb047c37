// Game enum (was missing from the tree): which of the artifact-found puzzles (few or many chunks)
// an artifact uses.
public enum ArtifactPuzzleComplexity
{
    Simple,
    Complex
}
