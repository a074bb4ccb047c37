// Game enum (was missing from the tree): names of the project's layers, used through nameof with
// LayerMask.NameToLayer.
public enum Layer
{
    Default,
    Special,
    Minigame
}
