/// <summary>
/// Same order payload as AskForStationParam, but it targets AutomaticAssignStationState instead.
/// </summary>
public class AutomaticAssignStationParam:AskForStationParam
{
  public AutomaticAssignStationParam(CustomerParameters.Order order) :  base(order)
  {
    stateType = typeof(AutomaticAssignStationState);
  }
}
