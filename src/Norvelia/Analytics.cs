/*
 * Sends analytics events, transactions and user info to the analytics modules the Manager holds
 * under its Analytics category, choosing modules by AnalyticsTypes flags. Every call forwards to
 * each matching module and returns nothing. When no module matches, nothing happens. LoadModules
 * decides which modules exist from an AnalyticsSettings asset loaded from Resources, and adds none
 * when that asset is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Norvelia.Core.Client;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Analytics;
using Norvelia.Core.Shared.Utilities;

namespace Norvelia
{ 
    public static class Analytics
    {
        /// <summary>
        /// Unity is 1 and Google is 2. Firebase is 3, which has both of those bits set.
        /// </summary>
        [Flags]
        public enum AnalyticsTypes
        {
            Unity = 1 << 0,
            Google = 1 << 1,
            Firebase = 3
        }

        public enum Gender
        {
            Male,
            Female,
            Unknown
        }

        /// <summary>
        /// The label is used as the event name and is also repeated inside the data, alongside
        /// category, action and value (0 when omitted).
        /// </summary>
        public static void LogEvent(AnalyticsTypes type, string category, string action, string label, int value = 0)
        {
            foreach (IAnalytics module in Utils.GetModules())
            {
                if (!type.Has(module.Type)) { continue; }

                module.LogEvent(label, new Dictionary<string, object>() {
                    { "category", category },
                    { "action", action },
                    { "label", label },
                    { "value", value }
                });
            }
        }

        public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType)
        {
            foreach (IAnalytics module in Utils.GetModules())
            {
                if (!type.Has(module.Type)) { continue; }

                module.LogTransaction(productId, cost, currencyType);
            }
        }

        /// <summary>
        /// Same forwarding as the three-argument form, adding the purchase receipt and signature
        /// strings.
        /// </summary>
        public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType, string receipt, string signature)
        {
            foreach (IAnalytics module in Utils.GetModules())
            {
                if (!type.Has(module.Type)) { continue; }

                module.LogTransaction(productId, cost, currencyType, receipt, signature);
            }
        }

        // Utility Class
        #region Utils
        public static class Utils
        {
            /// <summary>
            /// The caller's dictionary goes straight to each module's LogEvent, without the
            /// category, action, label and value keys that the top-level LogEvent builds.
            /// </summary>
            public static void LogCustomEvent(AnalyticsTypes type, string eventLabel, Dictionary<string, object> eventData)
            {
                foreach (IAnalytics module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.LogEvent(eventLabel, eventData);
                }
            }

            /// <summary>
            /// Repeats the top-level LogTransaction, so either entry point reaches the same module
            /// call.
            /// </summary>
            public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType)
            {
                foreach (IAnalytics module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.LogTransaction(productId, cost, currencyType);
                }
            }

            public static void LogTransaction(AnalyticsTypes type, string productId, float cost, string currencyType, string receipt, string signature)
            {
                foreach (IAnalytics module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.LogTransaction(productId, cost, currencyType, receipt, signature);
                }
            }

            /// <summary>
            /// Forwards user id, gender and birth year to each matching module.
            /// </summary>
            public static void SetUserInfo(AnalyticsTypes type, string userId, Gender gender, int birthYear)
            {
                foreach (IAnalytics module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.SetUserInfo(userId, gender, birthYear);
                }
            }


            /// <summary>
            /// A new list on each call, empty when the Manager returns null. The cast throws
            /// InvalidCastException if a module does not implement IAnalytics.
            /// </summary>
            public static List<IAnalytics> GetModules()
            {
                List<IAnalytics> modules = new List<IAnalytics>();

                List<IModule> clientModules = Manager.GetModules(Core.Client.Modules.Modules.Analytics);
                if (clientModules == null) { return modules; }

                foreach (IModule clientModule in clientModules)
                {
                    modules.Add((IAnalytics)clientModule);
                }

                return modules;
            }

            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();

                // The path resolves to "Settings/Analytics" inside a Resources folder. The as-cast
                // also yields null when an asset exists there but is not an AnalyticsSettings.
                AnalyticsSettings settings = Resources.Load(string.Format("{0}Analytics", "Settings/"), typeof(AnalyticsSettings)) as AnalyticsSettings;
                if (settings == null)
                {
                    Debug.LogWarning("Failed to load Norvelia.AnalyticsSettings. Disabling Analytics to prevent errors.");
                    // Returning an empty list here means every later analytics call finds no
                    // modules and does nothing.
                    return modules;
                }

                // GetValues yields 1, 2 and 3. Firebase (3) reaches the default branch, so at most
                // a Unity and a Google module are added, each only when its setting is enabled.
                foreach (AnalyticsTypes type in Enum.GetValues(typeof(AnalyticsTypes)))
                {
                    switch (type)
                    {
                        case AnalyticsTypes.Unity:
                            if (settings.UnityAnalyticsEnabled) { modules.Add(new UnityAnalytics()); }
                            break;
                        case AnalyticsTypes.Google:
                            if (settings.GoogleAnalyticsEnabled) { modules.Add(new GoogleAnalytics()); }
                            break;

                        default:
                            break;
                    }
                }

                return modules;
            }
        }
        #endregion
    }
}
