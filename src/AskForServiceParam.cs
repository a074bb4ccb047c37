/*
 * Carries the customer's order into AskForServiceState, which reads its service name.
 */
using ELRENOR.Core;

public class AskForServiceParam : ParamForState<AskForServiceState>
{
  public CustomerParameters.Order order;

  public AskForServiceParam(CustomerParameters.Order order)
  {
    this.order = order;
  }
}
