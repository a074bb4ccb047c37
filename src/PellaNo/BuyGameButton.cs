using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PellaNo
{
    public class BuyGameButton : ELRENORMono
    {
        [SerializeField]
        private Button button;

        public LevelBalancing balancing { get; set; }

        private void OnEnable()
        {
            if (IAPManager.IsGameUnlocked || IAPManager.IsGateBought(0) || IAPManager.IsGateBought(1) || IAPManager.IsGateBought(2))
            {
                Destroy(gameObject);
                return;
            }

            using (GameEventSystem.Context(this))
            {
                var myEventHolder = GameEventSystem.Events;
                myEventHolder.OnPaywallClosed.AddListener(OnPaywallClosed);
                myEventHolder.onPurchaseSucceeded.AddListener((PurchaseData o) =>
                {
                    OnPaywallClosed();
                });
            }

            button.onClick.AddListener(OnBuy);
        }

        private void OnBuy()
        {
            IAPManager.ShowPaywall(b =>
            {
            });
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            button.onClick.RemoveAllListeners();
        }

        private void OnPaywallClosed()
        {
            if (balancing)
            {
                if (IAPManager.IsLevelFree(balancing))
                    Destroy(gameObject);
            }
            else if (IAPManager.IsGameUnlocked)
            {
                Destroy(gameObject);
            }
        }
    }
}
