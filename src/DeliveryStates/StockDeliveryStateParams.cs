// Game class (was missing from the tree): parameters of the hero's StockDeliveryState.
namespace DeliveryStates
{
    public class StockDeliveryStateParams : DeliveryStateParam<StockDeliveryState>
    {
        public StockDeliveryStateParams(Delivery delivery) : base(delivery)
        {
        }
    }
}
