/*
 * Forwards the shared analytics calls to the UniversalAnalytics wrapper for Google Analytics.
 * OnLoad initializes the wrapper with the tracking id from the Analytics settings asset, plus the
 * application id and version. Events are flattened into category, action, label and an integer
 * value, and transactions become a single call. Of the user info, only the user id is forwarded.
 */
using UnityEngine;
using Norvelia;
using static Norvelia.Analytics;
using Norvelia.Core.Client.Modules.Analytics;
using Norvelia.Core.Client.Modules.Analytics.Google;

using System;
using System.Collections.Generic;

namespace Norvelia.Core.Client.Modules.Analytics
{
    public class GoogleAnalytics : IAnalytics, IModule
    {
        AnalyticsTypes IAnalytics.Type { get { return AnalyticsTypes.Google; } }
        public AnalyticsSettings cachedSettings;

        /// <summary>
        /// Reads only the keys category, action, label and value, and ignores all others; missing
        /// keys stay empty or 0. For example, {category: "shop", value: 5} sends ("shop", "", "",
        /// 5). The casts throw if value is not a boxed int or a text key holds a non-string.
        /// </summary>
        public void LogEvent(string eventLabel, Dictionary<string, object> eventData)
        {
            var category = string.Empty;
            var action = string.Empty;
            var label = string.Empty;
            var value = 0;

            foreach (var item in eventData) {
                switch (item.Key) {
                    case "category":
                        category = (string)item.Value;
                        break;
                    case "action":
                        action = (string)item.Value;
                        break;
                    case "label":
                        label = (string)item.Value;
                        break;
                    case "value":
                        value = (int)item.Value;
                        break;
                }
            }
            
            UniversalAnalytics.LogEvent(category, action, label, value);
        }
        
        /// <summary>
        /// Sends three events, one per axis. Each coordinate is truncated toward zero by the int
        /// cast, so (2.7, -1.5, 0) logs 2, -1 and 0.
        /// </summary>
        public void LogEvent(string eventLabel, Vector3 eventPosition) {
            UniversalAnalytics.LogEvent(eventLabel, "position", "x", (int)eventPosition.x);
            UniversalAnalytics.LogEvent(eventLabel, "position", "y", (int)eventPosition.y);
            UniversalAnalytics.LogEvent(eventLabel, "position", "z", (int)eventPosition.z);
        }

        public void LogTransaction(string productId, float cost, string currencyType) {
            LogTransaction(productId, cost, currencyType, null, null);
        }

        public void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature) {
            // productId fills two argument positions and the literal "Transaction" fills a third.
            // Receipt and signature are null when this is reached through the three-argument
            // overload.
            UniversalAnalytics.LogTransaction(receipt, signature, productId, productId, "Transaction", cost, currencyType);
        }

        public void SetUserInfo(string userId, Gender gender, int birthYear) {
            // Only the user id is recorded; gender and birthYear are not passed on.
            UniversalAnalytics.userId = userId;
        }
        
        public void OnLoad()
        {
            cachedSettings = Resources.Load("Settings/" + "Analytics", typeof(AnalyticsSettings)) as AnalyticsSettings;
            UniversalAnalytics.Initialize(cachedSettings.GoogleTrackingId, Manager.Settings.ApplicationId, Manager.Settings.ApplicationVersion.ToString());
            
            // DebugMode also turns on the wrapper's console logging.
            if (cachedSettings.DebugMode) {
                UniversalAnalytics.logToConsole = true;
            }
        }

        public void OnUnload() { }
    }
}
