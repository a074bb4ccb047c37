using UnityEngine.Serialization;

namespace DeliveryStates
{
    public abstract class DeliveryStateParam<T> : ELRENOR.Core.ParamForState<T>
    {
        public readonly Delivery delivery;

        protected DeliveryStateParam(Delivery delivery)
        {
            this.delivery = delivery;
        }
    }

    public abstract class DeliveryState : CharacterState
    {
        protected Delivery delivery;

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }

        public override void begin()
        {
            var deliveryInfo = baseParam.GetType().GetField("delivery", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            delivery = deliveryInfo.GetValue(baseParam) as Delivery;
            base.begin();
        }

        protected void GotoState(ELRENOR.Core.BaseParam stateParam)
        {
            _context.EnqueueStateParam(stateParam);
            _context.OnActionFinished();
        }
    }

    public class WaitForClickParam : DeliveryStateParam<WaitForClickState>
    {
        public WaitForClickParam(Delivery delivery) : base(delivery)
        {
        }
    }
}
