namespace DeliveryStates
{
    /// <summary>
    /// Parameters for entering StockDeliveryState for a delivery; nothing is added to the base.
    /// </summary>
    public class StockDeliveryStateParams : DeliveryStateParam<StockDeliveryState>
    {
        public StockDeliveryStateParams(Delivery delivery) : base(delivery)
        {
        }
    }
}
