using System;
using System.Collections.Generic;

namespace Norvelia.Core.Client.Modules.Events
{
    /// <summary>
    /// An events module: local notifications for Norvelia.Events.
    /// </summary>
    public interface IEvents : IModule
    {
        global::Norvelia.Events.EventTypes Type { get; }

        void SetReceiver(Action<global::Norvelia.Events.NotificationData> onReceived);

        void SetClickHandler(Action<global::Norvelia.Events.NotificationData> onClicked);

        /// <summary>Posts a notification now; returns its id.</summary>
        int PostLocalNotification(string title, string text, Dictionary<string, string> data, string profile, int badge);

        /// <summary>Schedules a notification for when; returns its id.</summary>
        int ScheduleLocalNotification(DateTime when, string title, string text, Dictionary<string, string> data = null, string profile = "", int badge = 0);
    }
}
