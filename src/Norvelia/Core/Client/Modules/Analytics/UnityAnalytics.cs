/*
 * Forwards the shared analytics calls to Unity Analytics. Events become custom events, purchases
 * become transactions, and user details go to the user id, gender and birth year setters.
 */
using UnityEngine;
using Norvelia;
using static Norvelia.Analytics;
using Norvelia.Core.Client.Modules.Analytics;

using System;
using System.Collections.Generic;

namespace Norvelia.Core.Client.Modules.Analytics
{
    public class UnityAnalytics : IAnalytics, IModule
    {
        AnalyticsTypes IAnalytics.Type { get { return AnalyticsTypes.Unity; } }
        public AnalyticsSettings cachedSettings;

        public void LogEvent(string eventLabel, Dictionary<string, object> eventData) {
            // Removes "label" from the caller's own dictionary before sending, so the key is also
            // gone for the caller afterwards.
            if (eventData.ContainsKey("label")) eventData.Remove("label");
            UnityEngine.Analytics.Analytics.CustomEvent(eventLabel, eventData);
        }

        public void LogEvent(string eventLabel, Vector3 eventPosition) {
            UnityEngine.Analytics.Analytics.CustomEvent(eventLabel, eventPosition);
        }

        public void LogTransaction(string productId, float cost, string currencyType) {
            LogTransaction(productId, cost, currencyType, null, null);
        }

        public void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature) {
            // The float cost is converted to decimal for the Unity transaction call.
            UnityEngine.Analytics.Analytics.Transaction(productId, (decimal)cost, currencyType, receipt, signature);
        }
        
        public void SetUserInfo(string userId, Gender gender = Gender.Unknown, int birthYear = 0)
        {
			UnityEngine.Analytics.Analytics.SetUserId(userId);

			// Any gender other than Female or Male, including Unknown, maps to Unity's Unknown.
			switch (gender) {
                case Gender.Female:
    				UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Female);
    				break;
                case Gender.Male: 
    				UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Male);
    				break;
                default: 
    				UnityEngine.Analytics.Analytics.SetUserGender(UnityEngine.Analytics.Gender.Unknown);
    				break;
			}

			// The birth year is sent only when it is positive, so the default of 0 leaves it
			// unset.
			if (birthYear > 0) UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
		}
		
        public void OnLoad()
        {
            // Loads the shared Analytics settings asset. A missing asset gives null, and the
            // DebugMode check below would then throw.
            cachedSettings = Resources.Load("Settings/" + "Analytics", typeof(AnalyticsSettings)) as AnalyticsSettings;
            
            if (cachedSettings.DebugMode) {
            }
        }

        public void OnUnload() { }
    }
}
