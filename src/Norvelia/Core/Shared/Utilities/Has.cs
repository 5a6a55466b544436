using System;

namespace Norvelia.Core.Shared.Utilities
{
    /// <summary>
    /// Flag test for the SDK's [Flags] enums (Ads.AdTypes, Analytics.AnalyticsTypes, Data.DataTypes).
    /// </summary>
    public static class FlagsExtensions
    {
        /// <summary>
        /// True when every bit of flag is set in mask, i.e. (mask &amp; flag) == flag.
        /// </summary>
        public static bool Has<T>(this T mask, T flag) where T : struct, Enum
        {
            ulong m = Convert.ToUInt64(mask);
            ulong f = Convert.ToUInt64(flag);
            return (m & f) == f;
        }
    }
}
