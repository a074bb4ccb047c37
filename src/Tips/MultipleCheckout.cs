/*
 * Shows this tip over the checkout station's pointable area when a checkout series ends with a
 * count of exactly one, using its four world corners as the target.
 */
using ELRENOR;
using UnityEngine;

namespace Tips
{
    public class MultipleCheckout : TipDefinition
    {
        protected override bool InternalInit(EventHolder events)
        {
            events.endCheckoutSerie.AddListener(OnEndCheckout);
            return true;
        }

        void OnEndCheckout(int count)
        {
            if (count != 1)
            {
                return;
            }
            var corners = new Vector3[4];
            CheckoutStation.Instance.pointable.GetWorldCorners(corners);
            RequestOpen(corners);
        }
    }
}
