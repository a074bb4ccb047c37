/*
 * Points at a tray item's product image when a product arrives in inventory that no active
 * customer is asking for. After the first such product it unregisters from all events, so it will
 * not fire again until the next Init.
 */
using ELRENOR;
using UnityEngine;

namespace Tips
{
    public class RemoveItemFromTray : TipDefinition
    {
        protected override bool InternalInit(EventHolder events)
        {
            events.productArrivedInInventory.AddListener(OnProductAdded);
            return true;
        }

        private void OnProductAdded(TrayItemUI trayItemUI)
        {
            var slot = trayItemUI.InventorySlot;
            if (!NoCustomerIsAskingFor(slot.product)) return;
            var r = trayItemUI.productImage.GetComponent<RectTransform>();
            var corners = new Vector3[4];
            r.GetWorldCorners(corners);
            GameEventSystem.UnregisterFromAllEvents(this);
            RequestOpen(corners);
        }

        private static bool NoCustomerIsAskingFor(Product product)
        {
            // Returns false at the first customer asking for the product. With no active
            // customers, every product counts as unrequested and the tip opens.
            foreach (var customer in Singleton<CustomerSpawner>.Instance.activeCustomers)
            {
                if (customer.IsAskingFor(product)) return false;
            }

            return true;
        }
    }
}
