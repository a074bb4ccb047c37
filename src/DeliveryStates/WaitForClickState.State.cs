using ELRENOR;

namespace DeliveryStates
{
    /// <summary>
    /// The delivery man waits at the delivery point for the player to click the delivery; after the
    /// delivery's cancelDelay without a click the delivery is cancelled and he walks back.
    /// </summary>
    public class WaitForClickState : DeliveryState
    {
        /// <summary>
        /// Set by whichever exit comes first: timeout, click or work start. The others then do
        /// nothing.
        /// </summary>
        private bool done;

        public override void begin()
        {
            base.begin();
            done = false;
            // The delivery can be clicked only while this state is active.
            delivery.owner.pointable.enabled = true;
            // Listeners added inside this context belong to the state, so
            // UnregisterFromAllEvents(this) removes both.
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.objectiveClicked.AddListener(OnObjectiveClicked);
                GameEventSystem.Events.workStarting.AddListener(OnWorkStarting);
            }
        }

        public override void end()
        {
            delivery.owner.pointable.enabled = false;
            GameEventSystem.UnregisterFromAllEvents(this);
            base.end();
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);
            // A cancelDelay of zero or less means the delivery man waits with no time limit.
            if (!done && delivery != null && delivery.cancelDelay > 0 && timeInState >= delivery.cancelDelay)
            {
                Leave();
                GameEventSystem.Events.deliveryCanceled.Invoke(delivery);
                GotoState(new MoveToParam(delivery.owner.SpawnPoint));
            }
        }

        private void OnObjectiveClicked(BaseObjective objective)
        {
            if (!done && delivery != null && objective == delivery.owner)
            {
                Leave();
                GotoState(new WaitForHeroParam(delivery));
            }
        }

        private void OnWorkStarting(GameButton button)
        {
            if (!done && delivery != null && button == delivery.owner)
            {
                Leave();
                GotoState(new DoExchangeParam(delivery));
            }
        }

        private void Leave()
        {
            done = true;
            GameEventSystem.UnregisterFromAllEvents(this);
        }
    }
}
