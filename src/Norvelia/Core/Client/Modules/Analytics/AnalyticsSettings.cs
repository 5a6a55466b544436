using UnityEngine;

namespace Norvelia.Core.Client.Modules.Analytics
{
    /// <summary>
    /// Analytics settings asset, loaded from Resources "Settings/Analytics".
    /// </summary>
    public class AnalyticsSettings : ScriptableObject
    {
        public bool UnityAnalyticsEnabled;
        public bool GoogleAnalyticsEnabled;
        public bool DebugMode;
        public string GoogleTrackingId;
        /// <summary>Where UniversalAnalytics posts its hits (Measurement Protocol "collect" address).</summary>
        public string GoogleCollectAddress;
    }
}
