using System;
using ELRENOR;
using UnityEngine;

namespace PellaNo
{
    public static class IAPManager
    {
        private static IAPSDK _iap;

        abstract internal class IAPSDK
        {
            public abstract bool IsGameUnlocked { get; }
            public abstract bool IsSubscribed { get; }
            public abstract int NumberOfFreeLevels { get; }

            public abstract bool IsPremium { get; }

            public abstract void ShowPaywall(Action<bool> onCloseAction);
            public abstract void RestorePurchase();

            public abstract bool IsGateBought(int index);
            public abstract void StartBuyGate(int index);
            public abstract void StartBuyFullGame();

            public abstract string GetGatePrice(int index);
            public abstract string GetFullGamePrice();

            public abstract string GlobalID { get; }

            public event Action<ghsdk.InAppPurchaseEvent> OnPurchaseResult;

            protected void InvokeOnPurchaseResult(ghsdk.InAppPurchaseEvent evt)
            {
                OnPurchaseResult?.Invoke(evt);
                Debug.Log("InAppPurchaseDelegate - type: " + evt.type + "; " + evt.productId + "; " + evt.errorCode);
            }
        }

        private static IAPSDK CreateIAP()
        {
            if (PersistentSingleton<Config>.Instance.isDisableSDKs)
                _iap = new PremiumIAP();
            else
                _iap = new PremiumIAP();

            _iap.OnPurchaseResult += e => { OnPurchaseResult?.Invoke(e); };
            return _iap;
        }

        public static void Init()
        {
            CreateIAP();
        }

        private static IAPSDK IAP => _iap ?? CreateIAP();

        public static bool IsLastFreeLevel(LevelBalancing balancing)
        {
            if (balancing.isGameIntro || balancing.isChallenge)
                return false;

            if (IAP.IsGameUnlocked)
                return false;

            return balancing.levelNumber == IAP.NumberOfFreeLevels;
        }


        private static readonly int[] challengeCounts = {0, 0, 0, 1, 1, 2, 2, 3, 3, 4};

        public static int NumberOfFreeChallenges
        {
            get
            {
                int totalLevelCount = IAP.NumberOfFreeLevels;
                int rest = totalLevelCount % 10;
                int prefix = totalLevelCount / 10;
                return 5 * prefix + challengeCounts[rest];
            }
        }

        public static int NumberOfFreeLevels => IAP.NumberOfFreeLevels;
        public static bool IsSubscribed => IAP.IsSubscribed;


        public static bool IsLevelFree(LevelBalancing balancing)
        {
            if (balancing.isGameIntro)
                return true;
            if (balancing.isChallenge)
            {
                if (balancing.levelNumber <= NumberOfFreeChallenges)
                    return true;
            }
            else if (balancing.levelNumber <= IAP.NumberOfFreeLevels)
                return true;

            return IAP.IsGameUnlocked;
        }

        public static void PostLevelPaywall(LevelBalancing lastLevel, Action<bool> onCloseAction)
        {
            if (IsLastFreeLevel(lastLevel))
                IAP.ShowPaywall(onCloseAction);
            else
                onCloseAction(true);
        }


        public static bool IsPremium => IAP.IsPremium;

        public static event Action<ghsdk.InAppPurchaseEvent> OnPurchaseResult;

        public static void RestorePurchase()
        {
            IAP.RestorePurchase();
        }

        public static bool IsGameUnlocked => IAP.IsGameUnlocked;

        public static void ShowPaywall(Action<bool> onCloseAction)
        {
            IAP.ShowPaywall(onCloseAction);
        }

        public static bool IsGateBought(int index)
        {
            return IAP.IsGateBought(index);
        }

        public static void StartBuyGate(int index)
        {
            _iap.StartBuyGate(index);
        }

        public static void StartBuyFullGame()
        {
            _iap.StartBuyFullGame();
        }

        public static string GetGatePrice(int index)
        {
            return _iap.GetGatePrice(index);
        }

        public static string GetFullGamePrice()
        {
            return _iap.GetFullGamePrice();
        }

        public static string GlobalID => _iap.GlobalID;

        [CheatFunction(CheatCategory.Data, true)]
        private static void IAPInformations()
        {
        }
    }
}
