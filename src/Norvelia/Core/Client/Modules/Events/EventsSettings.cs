using UnityEngine;

namespace Norvelia.Core.Client.Modules.Events
{
    /// <summary>
    /// Events settings asset, loaded from Resources "Settings/Events".
    /// </summary>
    public class EventsSettings : ScriptableObject
    {
        /// <summary>Passed to UTNotifications as willHandleReceivedNotifications.</summary>
        public bool CacheAllNotifications;
        public bool CancelPendingNotificationsOnStartup;
    }
}
