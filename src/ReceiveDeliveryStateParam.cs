/// <summary>
/// Work parameter for a DeliveryObjective that leaves the state type as its base sets it.
/// </summary>
public class ReceiveDeliveryStateParam : WorkStateParam<DeliveryObjective>
{
  public ReceiveDeliveryStateParam(DeliveryObjective objective) : base(objective)
  {
  }
}
