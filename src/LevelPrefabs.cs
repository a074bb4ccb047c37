/// <summary>
/// The prefab-related data of a level, read from its LevelBalancing (a balancing converts to it).
/// </summary>
public class LevelPrefabs
{
    private readonly LevelBalancing balancing;

    public LevelPrefabs(LevelBalancing balancing)
    {
        this.balancing = balancing;
    }

    public LevelBalancing Balancing => balancing;

    public ArtifactSetup Artifact => balancing ? balancing.Artifact : null;

    public static implicit operator LevelPrefabs(LevelBalancing balancing)
    {
        return balancing == null ? null : new LevelPrefabs(balancing);
    }
}
