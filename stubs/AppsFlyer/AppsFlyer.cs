// Stand-in for the AppsFlyer attribution SDK (AppsFlyerSDK): the calls the game makes and the in-app event names.
// Nothing is sent anywhere; each call logs what it was asked.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    public static class AFInAppEvents
    {
        public const string PURCHASE = "af_purchase";
        public const string INITIATED_CHECKOUT = "af_initiated_checkout";
        public const string CONTENT_ID = "af_content_id";
        public const string CONTENT_TYPE = "af_content_type";
        public const string CURRENCY = "af_currency";
        public const string QUANTITY = "af_quantity";
        public const string REVENUE = "af_revenue";
        public const string VALIDATED = "af_validated";
    }

    public class AppsFlyer
    {
        public static void setAppsFlyerKey(string key)
        {
            Debug.Log("AppsFlyer: setAppsFlyerKey " + key);
        }

        public static void setIsDebug(bool shouldEnable)
        {
            Debug.Log("AppsFlyer: setIsDebug " + shouldEnable);
        }

        public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            string values = eventValues != null ? string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)) : "";
            Debug.Log("AppsFlyer: trackRichEvent " + eventName + " {" + values + "}");
        }
    }
}
