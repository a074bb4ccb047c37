/// <summary>
/// Start, end and per-gesture callbacks, plus a prefab lookup by GestureType.
/// </summary>
public interface ISimpleGameDataProvider
{
    void OnStartGame();
    void OnEndGame(int quickActionDeadLine);
    void OnNewGesture(int index, BaseGesture gesture);

    BaseGesture GetPrefab(GestureType paramGestureType);
}
