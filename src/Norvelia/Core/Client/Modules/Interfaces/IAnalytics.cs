/*
 * The contract an analytics module implements: named events with a free-form data dictionary,
 * transactions logged with or without a receipt and signature, and a user's id, gender and birth
 * year. No call returns anything to its caller.
 */
using System.Collections.Generic;

namespace Norvelia.Core.Client.Modules.Analytics
{
    /// <summary>
    /// An analytics module: one analytics provider (Type) for Norvelia.Analytics.
    /// </summary>
    public interface IAnalytics : IModule
    {
        global::Norvelia.Analytics.AnalyticsTypes Type { get; }

        void LogEvent(string eventLabel, Dictionary<string, object> eventData);

        void LogTransaction(string productId, float cost, string currencyType);

        void LogTransaction(string productId, float cost, string currencyType, string receipt, string signature);

        void SetUserInfo(string userId, global::Norvelia.Analytics.Gender gender, int birthYear);
    }
}
