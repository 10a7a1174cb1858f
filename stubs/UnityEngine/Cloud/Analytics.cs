// Stand-in for the Unity Analytics SDK (UnityEngine.Cloud.Analytics): written from the project's callers; prints what it is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized }

    public static class UnityAnalytics
    {
        static bool started;
        public static AnalyticsResult StartSDK(string appId) { started = true; Console.WriteLine("UnityAnalytics.StartSDK " + appId); return AnalyticsResult.Ok; }
        /// <summary>
        /// Nothing is sent to the Unity Analytics service in this stub: events are only printed,
        /// and the result depends only on whether StartSDK was called before.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("UnityAnalytics.CustomEvent " + customEventName + " " + (eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value))));
            return started ? AnalyticsResult.Ok : AnalyticsResult.NotInitialized;
        }
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Console.WriteLine("UnityAnalytics.Transaction " + productId + " " + amount + " " + currency);
            return started ? AnalyticsResult.Ok : AnalyticsResult.NotInitialized;
        }
    }
}
