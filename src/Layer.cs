/// <summary>
/// Names of the project's layers, used through nameof with LayerMask.NameToLayer.
/// </summary>
public enum Layer
{
    Default,
    Special,
    Minigame
}
