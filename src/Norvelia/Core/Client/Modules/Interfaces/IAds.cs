using System;

namespace Norvelia.Core.Client.Modules.Ads
{
    /// <summary>
    /// An ad module: one ad provider (Type) for Norvelia.Ads.
    /// </summary>
    public interface IAds : IModule
    {
        global::Norvelia.Ads.AdTypes Type { get; }

        /// <summary>Seconds Ads.ShowAd waits for the ad to become ready.</summary>
        float timeout { get; set; }

        bool IsSupported();

        bool IsReady(string zone = null);

        void LoadAd(string zone = null, Action<global::Norvelia.Ads.AdState> onReadyHandler = null);

        void ShowAd(string zone = null, Action<global::Norvelia.Ads.AdState> onCompleteHandler = null);
    }
}
