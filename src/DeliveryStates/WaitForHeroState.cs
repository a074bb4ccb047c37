using ELRENOR;

namespace DeliveryStates
{
    public class WaitForHeroParam : DeliveryStateParam<WaitForHeroState>
    {
        public WaitForHeroParam(Delivery delivery) : base(delivery)
        {
        }
    }

    /// <summary>
    /// The delivery man, once clicked, waits at the delivery point until the hero starts working on
    /// the delivery objective, then does the exchange.
    /// </summary>
    public class WaitForHeroState : DeliveryState
    {
        public override void begin()
        {
            base.begin();
            GameEventSystem.Events.workStarting.AddListener(OnWorkStarting, this);
        }

        public override void end()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.end();
        }

        private void OnWorkStarting(GameButton button)
        {
            if (delivery != null && button == delivery.owner)
            {
                GameEventSystem.UnregisterFromAllEvents(this);
                GotoState(new DoExchangeParam(delivery));
            }
        }
    }
}
