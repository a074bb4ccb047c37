/*
 * Passes the assigned CheckoutStation spot to CustomerCheckoutState.
 */
using ELRENOR.Core;

public class CustomerCheckoutParam : ParamForState<CustomerCheckoutState>
{
  public CheckoutStation.Spot spot;

  public CustomerCheckoutParam(CheckoutStation.Spot spot)
  {
    this.spot = spot;
  }
}
