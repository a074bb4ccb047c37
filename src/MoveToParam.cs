/*
 * Carries a movement destination for MoveToState. A raw point becomes a NavmeshPoint in the given
 * space, world by default. An AnchorPoint uses its screen position in screen space.
 */
using ELRENOR.Core;
using UnityEngine;

public class MoveToParam : ParamForState<MoveToState>
{
  public readonly ICharacterDestination _destination;
  public MoveToParam(ICharacterDestination destination)
  {
    _destination = destination;
  }

  public MoveToParam(Vector3 point, NavmeshPoint.SpaceParam space = NavmeshPoint.SpaceParam.WorldSpace) : this(new NavmeshPoint(point, space)){}
  public MoveToParam(AnchorPoint point) : this(new NavmeshPoint(point.ScreenPosition, NavmeshPoint.SpaceParam.ScreenSpace)) {}

  public override string ToString()
  {
    return "Move to " + _destination.ToString();
  }
}
