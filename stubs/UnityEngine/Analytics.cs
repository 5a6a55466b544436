// Part of the engine stand-in: Unity Analytics (UnityEngine.Analytics); nothing leaves the machine - what it is sent is kept in Analytics.Sent and logged.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum Gender { Male = 0, Female = 1, Unknown = 2 }

	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		const int MaxEventItems = 10;

		/// <summary>What the service was sent, one line per call, in order.</summary>
		public static readonly List<string> Sent = new List<string>();

		/// <summary>
		/// Every call is logged and counted as sent with result Ok here, while Unity's Analytics
		/// can also answer NotInitialized, AnalyticsDisabled or TooManyRequests, depending on the
		/// state of the service.
		/// </summary>
		static AnalyticsResult Record(string line)
		{
			lock (Sent) Sent.Add(line);
			Debug.Log("[Analytics] " + line);
			return AnalyticsResult.Ok;
		}

		static string Show(object v)
		{
			return v == null ? "null" : System.Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			return Record("CustomEvent " + customEventName);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			if (eventData == null) return CustomEvent(customEventName);
			if (eventData.Count > MaxEventItems) return AnalyticsResult.TooManyItems;
			return Record("CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}");
		}

		public static AnalyticsResult CustomEvent(string customEventName, Vector3 position)
		{
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			return Record("CustomEvent " + customEventName + " {x=" + Show(position.x) + ", y=" + Show(position.y) + ", z=" + Show(position.z) + "}");
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(currency)) return AnalyticsResult.InvalidData;
			return Record("Transaction " + productId + " " + Show(amount) + " " + currency
				+ (receiptPurchaseData != null ? " receipt=" + receiptPurchaseData : "") + (signature != null ? " signature=" + signature : ""));
		}

		public static AnalyticsResult SetUserId(string userId) { return Record("SetUserId " + Show(userId)); }
		public static AnalyticsResult SetUserGender(Gender gender) { return Record("SetUserGender " + gender); }
		public static AnalyticsResult SetUserBirthYear(int birthYear) { return Record("SetUserBirthYear " + birthYear); }
	}
}
