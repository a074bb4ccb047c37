using System.Collections;
using ELRENOR;

namespace DeliveryStates
{
    /// <summary>
    /// The hero, arrived at the stock position with the parcel, plays the stock animation, and the
    /// delivery counts as a success.
    /// </summary>
    public class StockDeliveryState : DeliveryState
    {
        public override void begin()
        {
            base.begin();
            StartCoroutine(Stock());
        }

        private IEnumerator Stock()
        {
            Delivery current = delivery;
            yield return current.stockAnimation.PlayOn(_context.Character);
            GameEventSystem.Events.deliverySuccess.Invoke(current);
            _context.OnActionFinished();
        }
    }
}
