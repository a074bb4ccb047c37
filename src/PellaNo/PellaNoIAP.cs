using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using ghsdk;
using UnityEngine;
using AOT;

namespace PellaNo
{
    internal class PellaNoIAP : IAPManager.IAPSDK
    {
        static CoroutineStarter coroutineStarter;

        public PellaNoIAP()
        {
            PellaNoSdk.setLogLevel(LogLevel.kLogLevelError, LoggerListener);
            PellaNoSdk.sdkInitialize(OnGlobalID);
            Vending.setInAppPurchaseEventHandler(InAppPurchaseDelegate);
            int fetchId = -1;
            Vending.getInAppPurchaseProducts(GetProductsInfoDelegate, out fetchId);

            coroutineStarter =
                new GameObject().AddComponent<CoroutineStarter>();
            UnityEngine.Object.DontDestroyOnLoad(coroutineStarter.gameObject);

            if (!coroutineStarter)
                throw new Exception("Could not get a coroutine starter");
        }
        
        private void OnAdManagerInitialized()
        {
        }

        private string _globalID;

        private void OnGlobalID(string globalid)
        {
            _globalID = globalid;
        }

        bool _subscriptionActive;
        private InAppPurchaseProduct _productFullgame;
        private InAppPurchaseProduct _productGate1;
        private InAppPurchaseProduct _productGate2;
        private InAppPurchaseProduct _productGate3;

        readonly string _uh1GpFullgame = "uh1.gp.fullgame.999";
        readonly string _uh1GpPartial1 = "uh1.gp.partial.1.199";
        readonly string _uh1GpPartial2 = "uh1.gp.partial.2.499";
        readonly string _uh1GpPartial3 = "uh1.gp.partial.3.499";

        readonly string _uh1IosFullgame = "uh1.ios.fullgame.999";
        readonly string _uh1IosPartial1 = "uh1.ios.partial.1.199";
        readonly string _uh1IosPartial2 = "uh1.ios.partial.2.499";
        readonly string _uh1IosPartial3 = "uh1.ios.partial.3.499";
        readonly string _fullGameBoughtSaveKey = "FGB";
        readonly string _gate1BoughtSaveKey = "G1B";
        readonly string _gate2BoughtSaveKey = "G2B";
        readonly string _gate3BoughtSaveKey = "G3B";

        private void InAppPurchaseDelegate(InAppPurchaseEvent evt)
        {
            UnityMainThreadDispatcher.Enqueue(() =>
            {
                InvokeOnPurchaseResult(evt);
                switch (evt.type)
                {
                    case InAppPurchaseEvent.EventType.kEventTypePurchased:
                        if (evt.productId.Contains("subscription.monthly"))
                            _subscriptionActive = true;
                        GameEventSystem.Events.onPurchaseSucceeded.Invoke(
                            new PurchaseData(evt.price.ToString(), evt.currency, evt.productId));
                        SaveProductBought(evt.productId);
                        break;
                }
            });
        }

        private void CheckProductRestorePurchased(string evtProductId, string productIdToCheck,
            InAppPurchaseProduct inAppPurchaseProduct)
        {
            if (evtProductId == productIdToCheck)
            {
                inAppPurchaseProduct.isPurchased = true;
                SaveProductBought(evtProductId);
            }
        }

        private void SaveProductBought(string evtProductId, bool purchased = true)
        {
            if (evtProductId == _uh1GpFullgame || evtProductId == _uh1IosFullgame)
                PlayerPrefs.SetInt(_fullGameBoughtSaveKey, 1);
            if (evtProductId == _uh1GpPartial1 || evtProductId == _uh1IosPartial1)
                PlayerPrefs.SetInt(_gate1BoughtSaveKey, 1);
            if (evtProductId == _uh1GpPartial2 || evtProductId == _uh1IosPartial2)
                PlayerPrefs.SetInt(_gate2BoughtSaveKey, 1);
            if (evtProductId == _uh1GpPartial3 || evtProductId == _uh1IosPartial3)
                PlayerPrefs.SetInt(_gate3BoughtSaveKey, 1);
        }

        private void GetProductsInfoDelegate(InAppPurchaseProduct[] products, bool result)
        {
            UnityMainThreadDispatcher.Enqueue(() =>
            {
                if (!result)
                {
                    Debug.Log(" GetProductsInfoDelegate - Error getting products info");
                    return;
                }

                Debug.Log(string.Format("GetProductsInfoDelegate - size: {0}", products.Length));
                for (int i = 0; i < products.Length; ++i)
                {
                    InAppPurchaseProduct product = products[i];
                    Debug.Log(string.Format(
                        "GetProductsInfoDelegate - product #{0} - id: {1}, title: {2}, description: {3}, price: {4}, localizedPrice: {5}, currencySymbol: {6}, currencyCode: {7}, isPurchased: {8}, isSubscription: {9}",
                        i, products[i].id, products[i].title, products[i].description, products[i].price,
                        products[i].localizedPrice, products[i].currencySymbol, products[i].currencyCode,
                        products[i].isPurchased, products[i].isSubscription));

                    _productFullgame = product;
                    if (!product.isPurchased && PlayerPrefs.HasKey(_fullGameBoughtSaveKey))
                        PlayerPrefs.DeleteKey(_fullGameBoughtSaveKey);

                    _productGate1 = product;
                    if (!product.isPurchased && PlayerPrefs.HasKey(_gate1BoughtSaveKey))
                        PlayerPrefs.DeleteKey(_gate1BoughtSaveKey);

                    _productGate2 = product;
                    if (!product.isPurchased && PlayerPrefs.HasKey(_gate2BoughtSaveKey))
                        PlayerPrefs.DeleteKey(_gate2BoughtSaveKey);

                    _productGate3 = product;
                    if (!product.isPurchased && PlayerPrefs.HasKey(_gate3BoughtSaveKey))
                        PlayerPrefs.DeleteKey(_gate3BoughtSaveKey);

                    if (product.isSubscription && product.isPurchased)
                        _subscriptionActive = true;
                }
            });
        }

        public override bool IsGameUnlocked => Vending.isFullGameUnlocked() || _productFullgame.isPurchased;

        public override bool IsSubscribed => Vending.isUserSubscribed();

        public override bool IsPremium => false;

        public override int NumberOfFreeLevels => Vending.getNumberOfFreeLevels();
        public override string GlobalID => _globalID;

        static bool callCloseAction = false;
        static Coroutine closeActionCoroutine;

        static IEnumerator DoCloseAction(Action<bool> action)
        {
            callCloseAction = false;
            while (!callCloseAction)
                yield return null;
            closeActionCoroutine = null;
            action?.Invoke(callCloseActionParam);
            GameEventSystem.Events.OnPaywallClosed.Invoke();
        }

        public override void ShowPaywall(Action<bool> onCloseAction)
        {
            Vending.ClosedCallbackDelegate delegateCallback = _payWallClosedCallback;
            if (closeActionCoroutine != null)
            {
                onCloseAction?.Invoke(true);
                return;
            }

            closeActionCoroutine = coroutineStarter.StartCoroutine(DoCloseAction(onCloseAction));

            if (Vending.showPayWall(delegateCallback, out errorCode))
            {
                GameEventSystem.Events.OnPaywallShowed.Invoke();
                return;
            }

            TMPPopupDialog dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            GameParameters gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            dialog.Init((i) => { dialog.Close(()=>{Finish(true);});}, gameParameters.paywallNetworkErrorTitle, gameParameters.paywallNetworkErrorMessage, dialog.ok);
        }

        static int errorCode;

        static void _payWallClosedCallback(bool canceled)
        {
            UnityMainThreadDispatcher.Enqueue(() =>
            {
                Finish(canceled);
            });
        }

        static void Finish(bool canceled)
        {
            callCloseActionParam = canceled;
            callCloseAction = true;
        }

        private static bool callCloseActionParam;

        static void _promotionClosedCallback()
        {
            Finish(true);
        }

        // Logger

        private static readonly string[] LogLevelNames = new string[]
        {
            "kLogLevelNone", "kLogLevelFatal", "kLogLevelError", "kLogLevelWarn", "kLogLevelInfo", "kLogLevelDebug",
            "kLogLevelAll"
        };

        [MonoPInvokeCallback(typeof(PellaNoSdk.LoggerListener))]
        static bool LoggerListener(int logLevel, string tag, string msg)
        {
            Debug.LogFormat("{0} {1} {2}", LogLevelNames.Modulo(logLevel), tag, msg);
            return true;
        }

        public override void RestorePurchase()
        {
            Vending.restorePurchases();
        }

        public override bool IsGateBought(int index)
        {
            Debug.Log($"_Gate Index {index} IAP Bought, sActive: {_subscriptionActive}; " +
                      $"vendSub: {Vending.isUserSubscribed()}; pfp: {_productFullgame.isPurchased}; " +
                      $"vfg: {Vending.isFullGameUnlocked()}; fgpp: {PlayerPrefs.HasKey(_fullGameBoughtSaveKey)}; " +
                      $"g1b: {_productGate1.isPurchased}; g1pp: {PlayerPrefs.HasKey(_gate1BoughtSaveKey)}; " +
                      $"g2b: {_productGate2.isPurchased}; g2pp: {PlayerPrefs.HasKey(_gate2BoughtSaveKey)}; " +
                      $"g3b: {_productGate3.isPurchased}; g3pp: {PlayerPrefs.HasKey(_gate3BoughtSaveKey)};");

            if (_subscriptionActive || Vending.isUserSubscribed())
                return true;
            if (_productFullgame.isPurchased || Vending.isFullGameUnlocked() ||
                PlayerPrefs.HasKey(_fullGameBoughtSaveKey)) return true;

            if (index == 0 && (_productGate1.isPurchased || PlayerPrefs.HasKey(_gate1BoughtSaveKey)))
                return true;

            if (index == 1 && (_productGate2.isPurchased || PlayerPrefs.HasKey(_gate2BoughtSaveKey)))
                return true;

            if (index == 2 && (_productGate3.isPurchased || PlayerPrefs.HasKey(_gate3BoughtSaveKey)))
                return true;

            return false;
        }

        public override void StartBuyGate(int index)
        {
            string productId = "";
            Tuple<string, string> priceAndCurrency = GetGatePriceAndCurrency(index);
            GameEventSystem.Events.onPurchaseStarted.Invoke(new PurchaseData(priceAndCurrency.Item1, priceAndCurrency.Item2, productId));
            if (!Vending.startPurchaseRequest(productId))
                InvokeOnPurchaseResult(new InAppPurchaseEvent(InAppPurchaseEvent.EventType.kEventTypeFailed, productId,
                    0, "", 0));
        }

        public override void StartBuyFullGame()
        {
            string productId = "";
            Tuple<string, string> priceAndCurrency = GetFullGamePriceAndCurrency();
            GameEventSystem.Events.onPurchaseStarted.Invoke(new PurchaseData(priceAndCurrency.Item1, priceAndCurrency.Item2, productId));
            if (!Vending.startPurchaseRequest(productId))
                InvokeOnPurchaseResult(new InAppPurchaseEvent(InAppPurchaseEvent.EventType.kEventTypeFailed, productId,
                    0, "", 0));
        }

        private Tuple<string, string> GetGatePriceAndCurrency(int index)
        {
            if (index == 0)
                return new Tuple<string, string>(_productGate1.price.ToString(), _productGate1.currencyCode);
            if (index == 1)
                return new Tuple<string, string>(_productGate2.price.ToString(), _productGate2.currencyCode);
            if (index == 2)
                return new Tuple<string, string>(_productGate3.price.ToString(), _productGate3.currencyCode);
            return null;
        }
        
        private Tuple<string, string> GetFullGamePriceAndCurrency()
        {
            return new Tuple<string, string>(_productFullgame.price.ToString(), _productFullgame.currencyCode);
        }

        public override string GetGatePrice(int index)
        {
            if (index == 0)
                return _productGate1.localizedPrice;
            if (index == 1)
                return _productGate2.localizedPrice;
            if (index == 2)
                return _productGate3.localizedPrice;
            return "";
        }

        public override string GetFullGamePrice()
        {
            return _productFullgame.localizedPrice;
        }
        
        [CheatFunction(CheatCategory.Global, true)]
        static void TestAd()
        {
            Debug.Log("XXXAds start");
            AdResult r = AdManager.showRewardedVideo(AppsflyerManager.BaseAdEventDictionary(), OnTestAdResult);
            Debug.Log("XXXAds result: " + r);
        }

        private static void OnTestAdResult(AdPresentationState state)
        {
            Debug.Log("XXXAds state: " + state);
        }
    }
}
