using System.Collections;
using ELRENOR;

namespace DeliveryStates
{
    public class DoExchangeParam : DeliveryStateParam<DoExchangeState>
    {
        public DoExchangeParam(Delivery delivery) : base(delivery)
        {
        }
    }

    /// <summary>
    /// The delivery man hands the parcel to the hero (its give animation while the hero takes it),
    /// then walks back to its spawn point.
    /// </summary>
    public class DoExchangeState : DeliveryState
    {
        public override void begin()
        {
            base.begin();
            StartCoroutine(Exchange());
        }

        private IEnumerator Exchange()
        {
            Delivery current = delivery;
            if (Hero.Instance)
            {
                Hero.Instance.DoDelivery(current);
            }
            yield return current.deliveryManExchangeAnimation.PlayOn(_context.Character);
            GotoState(new MoveToParam(current.owner.SpawnPoint));
        }
    }
}
