/*
 * Provides the Unity ad provider module, which reads its load timeout from the Ads settings asset
 * on load. LoadAd checks IsReady through an update-loop helper and reports Ready, or reports
 * Failed once more than timeout seconds have passed since the call.
 */
using UnityEngine;
using Norvelia;
using static Norvelia.Ads;
using Norvelia.Core.Client.Modules.Ads;
using System;

namespace Norvelia.Core.Client.Modules.Ads
{
	public class UnityAds : IAds, IModule
    {
        AdTypes IAds.Type { get { return AdTypes.Unity; } }
        public AdsSettings cachedSettings;

        public bool running { get; set; }
		public float timeout { get; set; }

		public void SetTimeout(float timeout) {
			this.timeout = timeout;
		}

        public bool IsSupported() {
			return false;
		}

        public bool IsReady(string zone = null) {
			return true;
		}

        public void LoadAd(string zone = null, Action<AdState> onReadyHandler = null)
        {
			var startTime = DateTime.Now;
			
			Core.Client.Utilities.ThreadedDelegate.ExecuteUpdateLoop(() => {
				if (IsReady(zone)) {
					if (onReadyHandler != null) onReadyHandler(AdState.Ready);
					// The delegate returns false after reporting a result and true while it is
					// still waiting. With a timeout of 0, it fails as soon as any time has passed
					// without the ad being ready.
					return false;
				}
				if ((DateTime.Now - startTime).TotalSeconds > timeout) {
					if (onReadyHandler != null) onReadyHandler(AdState.Failed);
					return false;
				}
				
				return true;
			});
		}

        public void ShowAd(string zone = null, Action<AdState> onCompleteHandler = null)
        {
		}

        public void OnLoad() {
            // Resources.Load with an as-cast yields null if the asset is missing or of another
            // type, and reading LoadTimeOut on the next line would then throw.
            cachedSettings = Resources.Load("Settings/" + "Ads", typeof(AdsSettings)) as AdsSettings;
            
            SetTimeout(cachedSettings.LoadTimeOut);
        }

        public void OnUnload() { }
    }
}
