/*
 * Probes network reachability at load by pinging one IPv6 and one IPv4 address from settings, then
 * polls both pings from a callback until they finish or three seconds pass. Result records which
 * protocols answered, and IsComplete marks when callers may read it; both are static and shared.
 */
using System.Net.Sockets;

using UnityEngine;
using Norvelia.Core.Client.Utilities;

namespace Norvelia.Core.Client
{
    public static class IPv6Detection
    {

        public static IPv6SupportType Result { get; set; }
        public static bool IsComplete { get; set; }

        /// <summary>
        /// Unity calls this automatically on load, so no caller has to start detection.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void GetCurrentIpVersion()
        {
            // Reset first so that a failure anywhere below still leaves Result at None.
            Result = IPv6SupportType.None;

            try
            {
                var ipv6Ping = new Ping(Modules.Manager.Settings.IPv6ProbeAddress);
                var ipv4Ping = new Ping(Modules.Manager.Settings.IPv4ProbeAddress);

                var timeout = Time.time + 3;

                try
                {
                    ThreadedDelegate.ExecuteUpdateLoop(() =>
                    {
                        // While either ping is pending and time remains, return true to be polled
                        // again.
                        if (!ipv4Ping.isDone || !ipv6Ping.isDone)
                            if (Time.time < timeout)
                                return true;

                        // The timeout ends here only when neither ping finished; if just one
                        // finished, it falls through and the pending one counts as failed.
                        if (!ipv4Ping.isDone && !ipv6Ping.isDone && Time.time > timeout)
                        {
                            Debug.Log("IPv6Detection timed out");
                            Result = IPv6SupportType.None;
                            IsComplete = true;

                            return false;
                        }

                        // Ping.time is -1 for a ping that failed or is not done; the branch picked
                        // depends on the measured times.
                        if (ipv6Ping.time >= 0 && ipv4Ping.time >= 0)
                            Result = IPv6SupportType.IPv4and6;
                        else if (ipv6Ping.time >= 0 && ipv4Ping.time < 0)
                        {
                            Result = IPv6SupportType.IPv6;
                            Debug.Log("IPv4 test failed");
                        }
                        else if (ipv4Ping.time >= 0 && ipv6Ping.time < 0)
                        {
                            Result = IPv6SupportType.IPv4;
                            Debug.Log("IPv6 test failed");
                        }
                        else
                            Result = IPv6SupportType.None;

                            // The else has no braces and covers only the None assignment, so
                            // logging and completion run after every branch.
                            Debug.LogFormat("Connection supports: {0}", Result);
                            IsComplete = true;
                            return false;
                    });
                }
                catch
                {
                    Result = IPv6SupportType.None;
                    IsComplete = true;
                }
            }
            catch
            {
                Result = IPv6SupportType.None;
            }
        }



    }
}
