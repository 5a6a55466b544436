/*
 * Shows and manages ads through the ad modules the Manager holds under its Ads category, picking
 * modules by AdTypes flags. ShowAd checks each requested module for support and readiness. When an
 * ad is not ready, it polls on each update until the ad becomes ready or the module's timeout
 * passes, and on readiness it calls itself again. Utils offers direct per-module calls (timeout,
 * support and readiness queries, loading, and showing without checks) and builds the module set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Ads;
using Norvelia.Core.Client.Utilities;
using Norvelia.Core.Shared.Utilities;

using Norvelia.Core.Client;

namespace Norvelia
{
    public static class Ads
    {
        #region Enumerations
        public enum AdState
        {
            Disabled,
            Unsupported,
            Ready,
            Failed,
            Skipped,
            Finished
        }

        /// <summary>
        /// Each value is its own bit, so types combine: Unity | Google is 3 and requests both.
        /// </summary>
        [Flags]
        public enum AdTypes
        {
            Unity = 1 << 0,
            Google = 1 << 1
        }
        #endregion

        /// <summary>
        /// Walks all ad modules. The first requested module that is disabled, unsupported or not
        /// yet ready ends the walk, so later requested modules are not tried in that call. Both
        /// handlers are optional.
        /// </summary>
        public static void ShowAd(AdTypes type, Action<AdState> onReadyHandler = null, Action<AdState> onCompleteHandler = null, string zone = null)
        {
            foreach (IAds module in Ads.Utils.GetModules())
            {
                if (module != null && !type.Has(module.Type)) { continue; }      // Skip, this module was not requested.

                if (module == null) // Skip out, trying to show an ad on a module that has been disabled.
                {
                    if (onCompleteHandler != null) { onCompleteHandler(AdState.Disabled); }
                    return;
                }

                if (!module.IsSupported()) // Skip out, trying to show an ad on a module that does not support ads on this platform.
                {
                    if (onCompleteHandler != null) { onCompleteHandler(AdState.Unsupported); }
                    return;
                }

                if (!module.IsReady(zone))
                {
                    // realtimeSinceStartup is unaffected by Time.timeScale, so the timeout is
                    // measured in real seconds even while the game is paused.
                    float startTime = Time.realtimeSinceStartup;

                    ThreadedDelegate.ExecuteUpdateLoop(() =>
                    {
                        // Once ready, the whole ShowAd runs again from the top, repeating the
                        // support and readiness checks across every module before anything is
                        // shown.
                        if (module.IsReady(zone))
                        {
                            ShowAd(type, onReadyHandler, onCompleteHandler, zone);
                            return false;
                        }

                        // The timeout is in seconds. For example, with timeout 5 and a start at
                        // 10.0, a poll at 15.2 sees a gap of 5.2, which exceeds 5, so Failed is
                        // reported and onReadyHandler never runs.
                        if (Time.realtimeSinceStartup - startTime > module.timeout)
                        {
                            if (onCompleteHandler != null) { onCompleteHandler(AdState.Failed); }
                            return false;
                        }

                        // The delegate returns true while still waiting, and false once it has
                        // either retried or reported failure.
                        return true;
                    });

                    return;
                }

                // onReadyHandler fires just before the module is asked to show. onCompleteHandler
                // is handed to the module.
                if (onReadyHandler != null) { onReadyHandler(AdState.Ready); }
                module.ShowAd(zone, onCompleteHandler);
            }
        }

        // Utility Class
        #region Utils
        public static class Utils
        {
            /// <summary>
            /// Sets the limit that ShowAd's polling compares against, on every module matching the
            /// flags.
            /// </summary>
            public static void SetTimeout(AdTypes type, float timeout)
            {
                foreach (IAds module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.timeout = timeout;
                }
            }

            /// <summary>
            /// Returns the answer of the first matching module only, or false when none match. With
            /// Unity | Google, only whichever module comes first in the list decides.
            /// </summary>
            public static bool IsSupported(AdTypes type)
            {
                foreach (IAds module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    return module.IsSupported();
                }

                return false;
            }

            public static bool IsReady(AdTypes type, string zone = null)
            {
                foreach (IAds module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    return module.IsReady(zone);
                }

                return false;
            }

            /// <summary>
            /// Asks every matching module to load, passing the optional handler through.
            /// </summary>
            public static void LoadAd(AdTypes type, string zone = null, Action<AdState> onReadyHandler = null)
            {
                foreach (IAds module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.LoadAd(zone, onReadyHandler);
                }
            }

            /// <summary>
            /// Unlike Ads.ShowAd, this makes no support or readiness check and does not wait. It
            /// calls ShowAd on each matching module straight away.
            /// </summary>
            public static void ShowAd(AdTypes type, string zone = null, Action<AdState> onCompleteHandler = null)
            {
                foreach (IAds module in GetModules())
                {
                    if (!type.Has(module.Type)) { continue; }

                    module.ShowAd(zone, onCompleteHandler);
                }
            }


            /// <summary>
            /// Same pattern as the account modules: a new list, empty when the Manager returns
            /// null, and InvalidCastException if a module does not implement IAds.
            /// </summary>
            public static List<IAds> GetModules()
            {
                List<IAds> modules = new List<IAds>();

                List<IModule> clientModules = Manager.GetModules(Core.Client.Modules.Modules.Ads);
                if (clientModules == null) { return modules; }

                foreach (IModule clientModule in clientModules)
                {
                    modules.Add((IAds)clientModule);
                }

                return modules;
            }

            /// <summary>
            /// Enumerates every AdTypes value, but only Unity yields a module. Google reaches the
            /// default branch, so the list holds a single UnityAds.
            /// </summary>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();

                foreach (AdTypes type in Enum.GetValues(typeof(AdTypes)))
                {
                    switch (type)
                    {
                        case AdTypes.Unity:
                            modules.Add(new UnityAds());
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
