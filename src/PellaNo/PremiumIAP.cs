using System;

namespace PellaNo
{
    internal class PremiumIAP : IAPManager.IAPSDK
    {
        public override bool IsGameUnlocked => true;

        public override bool IsSubscribed => true;

        public override int NumberOfFreeLevels => int.MaxValue;

        public override bool IsPremium => true;

        public override void ShowPaywall(Action<bool> onCloseAction)
        {
            onCloseAction(true);
        }

        public override void RestorePurchase()
        {
        }

        public override bool IsGateBought(int index) => true;

        public override void StartBuyGate(int index)
        {
        }

        public override void StartBuyFullGame()
        {
        }

        public override string GetGatePrice(int index) => "";

        public override string GetFullGamePrice() => "";

        public override string GlobalID => "";
    }
}
