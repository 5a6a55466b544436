using UnityEngine;

namespace Norvelia.Core.Client.Modules
{
    /// <summary>
    /// The SDK's core settings asset, loaded from Resources "Settings/Core" (Manager.Settings).
    /// Flat fields of plain values only: the sample screen shows it as a string dictionary.
    /// The defaults below are used for any field the asset leaves out.
    /// </summary>
    public class CoreSettings : ScriptableObject
    {
        public string ApplicationId = "";
        public string OrganizationId = "";
        /// <summary>Compared with the server's minimum version at start-up.</summary>
        public string ApplicationVersion = "1.0.0";
        /// <summary>Which environment ServerAddress belongs to (informational).</summary>
        public global::Norvelia.Manager.ServerHosts ServerHost = global::Norvelia.Manager.ServerHosts.Local;
        /// <summary>The one HTTP endpoint every web op is posted to.</summary>
        public string ServerAddress = "http://127.0.0.1:5080/";
        /// <summary>Host and port of the socket server (Norvelia.Manager.Connect).</summary>
        public string SocketHost = "127.0.0.1";
        public int SocketPort = 11500;
        /// <summary>Addresses IPv6Detection pings to tell which address families work.</summary>
        public string IPv6ProbeAddress = "::1";
        public string IPv4ProbeAddress = "127.0.0.1";
    }
}
