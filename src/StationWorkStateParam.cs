/*
 * Work parameter for a station, optionally tied to one customer.
 */
using ELRENOR.Core;

public class StationWorkStateParam : WorkStateParam<Station>
{
  public Customer customer = null;

  public StationWorkStateParam(Station gButton) : base(gButton){}

  /// <summary>
  /// Equal only when both customer and station match; the same station with a different customer is
  /// unequal.
  /// </summary>
  public override bool Equals(object obj)
  {
    if (!(obj is StationWorkStateParam param)) return false;
    if (customer != param.customer) return false;
    return button == param.button;
  }

  public override int GetHashCode()
  {
    return base.GetHashCode();
  }
}
