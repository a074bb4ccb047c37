/// <summary>
/// Reuses MoveToParam's destination but targets CineMoveToState. Point and anchor inputs are
/// wrapped in a NavmeshPoint; anchors use their screen position in screen space.
/// </summary>
public class CineMoveToParam:MoveToParam
{
  public CineMoveToParam(ICharacterDestination destination) : base(destination)
  {
    stateType = typeof(CineMoveToState);
  }

  public CineMoveToParam(UnityEngine.Vector3 point, NavmeshPoint.SpaceParam space = NavmeshPoint.SpaceParam.WorldSpace) : this(new NavmeshPoint(point, space)){}
  public CineMoveToParam(AnchorPoint point) : this(new NavmeshPoint(point.ScreenPosition, NavmeshPoint.SpaceParam.ScreenSpace)) {}

  public override string ToString()
  {
    return "Move to " + _destination.ToString();
  }
}
