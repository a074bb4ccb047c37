// Stand-in for the publisher's SDK billing part (ghsdk): Vending (store, paywall, purchases), its products and
// purchase events, and the SDK logger (PellaNoSdk, LogLevel). There is no store here, so billing answers unpaid:
// the full game is not unlocked, the user is not subscribed, no product is purchased and a purchase request is not
// granted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ghsdk
{
    public enum LogLevel
    {
        kLogLevelNone,
        kLogLevelFatal,
        kLogLevelError,
        kLogLevelWarn,
        kLogLevelInfo,
        kLogLevelDebug,
        kLogLevelAll
    }

    public class InAppPurchaseProduct
    {
        public string id { get; }
        public string title { get; }
        public string description { get; }
        public float price { get; }
        public string localizedPrice { get; }
        public string currencySymbol { get; }
        public string currencyCode { get; }
        public bool isSubscription { get; }
        public bool isPurchased { get; set; }

        public InAppPurchaseProduct(string id, string title, string description, float price, string localizedPrice, string currencySymbol, string currencyCode, bool isSubscription, bool isPurchased)
        {
            this.id = id;
            this.title = title;
            this.description = description;
            this.price = price;
            this.localizedPrice = localizedPrice;
            this.currencySymbol = currencySymbol;
            this.currencyCode = currencyCode;
            this.isSubscription = isSubscription;
            this.isPurchased = isPurchased;
        }
    }

    // The SDK's purchase event: the older obrario event (product, price, currency) with its type and error code.
    public class InAppPurchaseEvent : obrario.InAppPurchaseEvent
    {
        // SUCCEDED is the name another call site uses for kEventTypePurchased.
        public enum EventType
        {
            kEventTypePurchased,
            kEventTypeFailed,
            SUCCEDED = kEventTypePurchased
        }

        public EventType type { get; }
        public int errorCode { get; }

        public InAppPurchaseEvent(EventType type, string productId, float price, string currency, int errorCode) : base(productId, price, currency)
        {
            this.type = type;
            this.errorCode = errorCode;
        }
    }

    public static class PellaNoSdk
    {
        public delegate bool LoggerListener(int logLevel, string tag, string msg);
        public delegate void GlobalIdCallback(string globalId);

        static LogLevel s_LogLevel = LogLevel.kLogLevelError;
        static LoggerListener s_Logger;

        // No publisher server here: initialization is logged and no global id is ever delivered.
        public static void sdkInitialize(GlobalIdCallback onGlobalId)
        {
            Log(LogLevel.kLogLevelInfo, "sdkInitialize (no publisher server, no global id)");
        }

        public static void setLogLevel(LogLevel level, LoggerListener listener)
        {
            s_LogLevel = level;
            s_Logger = listener;
        }

        internal static void Log(LogLevel level, string msg)
        {
            if (level > s_LogLevel) return;
            if (s_Logger != null) s_Logger((int)level, "ghsdk", msg);
            else Debug.Log("ghsdk " + msg);
        }
    }

    public static class Vending
    {
        public delegate void InAppPurchaseEventDelegate(InAppPurchaseEvent evt);
        public delegate void GetProductsInfoDelegate(InAppPurchaseProduct[] products, bool result);
        public delegate void ClosedCallbackDelegate(bool canceled);

        public const int kErrorNoStore = 1;

        static InAppPurchaseEventDelegate s_Handler;
        static int s_NextFetchId;

        // Unpaid: the full game is not unlocked and the user is not subscribed.
        public static bool isFullGameUnlocked()
        {
            return false;
        }

        public static bool isUserSubscribed()
        {
            return false;
        }

        // No remote configuration here, so no level is configured as free.
        public static int getNumberOfFreeLevels()
        {
            return 0;
        }

        public static void setInAppPurchaseEventHandler(InAppPurchaseEventDelegate handler)
        {
            s_Handler = handler;
        }

        // No store to ask: the fetch fails at once.
        public static void getInAppPurchaseProducts(GetProductsInfoDelegate callback, out int fetchId)
        {
            fetchId = ++s_NextFetchId;
            PellaNoSdk.Log(LogLevel.kLogLevelInfo, "getInAppPurchaseProducts #" + fetchId + ": no store");
            callback?.Invoke(new InAppPurchaseProduct[0], false);
        }

        public static bool startPurchaseRequest(string productId)
        {
            PellaNoSdk.Log(LogLevel.kLogLevelInfo, "startPurchaseRequest " + productId + ": not granted");
            return false;
        }

        public static void restorePurchases()
        {
            PellaNoSdk.Log(LogLevel.kLogLevelInfo, "restorePurchases: nothing to restore");
        }

        // No paywall can be shown here.
        public static bool showPayWall(ClosedCallbackDelegate closedCallback, out int errorCode)
        {
            PellaNoSdk.Log(LogLevel.kLogLevelInfo, "showPayWall: no store");
            errorCode = kErrorNoStore;
            return false;
        }
    }
}

namespace obrario
{
    // The purchase event under the SDK's older namespace: product, price and currency. ghsdk.InAppPurchaseEvent
    // derives from it, so a handler written for this one accepts the SDK's events.
    public class InAppPurchaseEvent
    {
        public string productId { get; }
        public float price { get; }
        public string currency { get; }

        public InAppPurchaseEvent(string productId, float price, string currency)
        {
            this.productId = productId;
            this.price = price;
            this.currency = currency;
        }
    }
}
