/*
 * Carries the customer's order into AskForStationState. A subclass can switch the state type.
 */
using ELRENOR.Core;

public class AskForStationParam : ParamForState<AskForStationState>
{
  public CustomerParameters.Order order;

  public AskForStationParam(CustomerParameters.Order order)
  {
    this.order = order;
  }
}
