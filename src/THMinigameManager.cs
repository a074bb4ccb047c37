/// <summary>
/// Holds one static, writable reference to the current ITHMinigame, shared through the class.
/// </summary>
public class THMinigameManager
{
    public static ITHMinigame CurrentMinigame;
}
