/// <summary>
/// Enum with one member, Museum, so its only defined value is 0.
/// </summary>
public enum MenuTutorialRequestType
{
    Museum,
}
