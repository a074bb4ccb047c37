/*
 * Detects when the selected customer and another active customer each stand at the station the
 * other is asking for. It then hooks the other customer's balloon so that the tip opens over it.
 * The matched customer is stored, so a click on the tip target raises stationBalloonClicked for
 * that customer.
 */
using ELRENOR;
using UnityEngine;

namespace Tips
{
    public class Switch : TipDefinition
    {
        private Customer otherCustomer;

        protected override bool InternalInit(EventHolder events)
        {
            events.customerSelected.AddListener(CheckCustomer);
            return true;
        }

        protected override Tip DoOpen(Vector3[] corners)
        {
            var tip = base.DoOpen(corners);
            // Tip.Update invokes fakeClickAction when clickOnTargetToClose is set and a mouse
            // press lands inside the target rect.
            tip.fakeClickAction.AddListener(OnClick);
            return tip;
        }

        private void OnClick()
        {
            GameEventSystem.Events.stationBalloonClicked.Invoke(otherCustomer);
        }

        private void CheckCustomer(Customer customer)
        {
            var askingStation = customer.IsAskingForWhichStation();
            if (askingStation == null) return;
            var currentStation = customer.currentStation.parameters;
            if (currentStation == null) return;
            // Example: A stands at X asking for Y, and B stands at Y asking for X, so B matches.
            // Only the first match is used.
            foreach (var otherCustomer in Singleton<CustomerSpawner>.Instance.activeCustomers)
            {
                if (otherCustomer == customer) continue;
                var otherCustomerAsking = otherCustomer.IsAskingForWhichStation();
                if (otherCustomerAsking != currentStation) continue;
                if (otherCustomer.currentStation.parameters != askingStation) continue;
                // Stored so that OnClick can raise the event for this customer.
                this.otherCustomer = otherCustomer;
                OpenOnCustomerStationBalloon(this.otherCustomer);
                return;
            }
        }
    }
}
