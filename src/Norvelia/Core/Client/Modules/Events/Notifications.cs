/*
 * Adapts the UTNotifications plugin to IEvents. Plugin notifications, received or clicked, are
 * copied field by field into NotificationData for the caller's handlers. Posting and scheduling
 * forward to the plugin with an id taken from a static counter. OnLoad must run first, since it
 * loads the settings asset and initializes the plugin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Norvelia.Events;
using UTNotifications;

namespace Norvelia.Core.Client.Modules.Events
{
	public class Notifications : IEvents, IModule
	{
		EventsSettings cachedSettings;
		/// <summary>
		/// The last id handed out. It is shared by all instances and reset to 0 by OnLoad, so ids
		/// restart at 1 after each load and may repeat ids from an earlier run.
		/// </summary>
		static int counter = 0;

		EventTypes IEvents.Type { get { return Norvelia.Events.EventTypes.Notification; } }

		public void SetReceiver(Action<Norvelia.Events.NotificationData> onReceived)
		{
			// Each call adds another subscription without removing earlier ones, so calling twice
			// delivers each notification twice. A batch reaches onReceived one notification at a
			// time.
			UTNotifications.Manager.Instance.OnNotificationsReceived += delegate (IList<ReceivedNotification> all) {
				foreach (ReceivedNotification n in all) {
					onReceived(new Norvelia.Events.NotificationData() {
						Title     = n.title,
						Text      = n.text,
						Data      = n.userData,
						Id        = n.id,
						Profile   = n.notificationProfile,
						BadgeNumber = n.badgeNumber
					} );
				}
			};
		}

		public void SetClickHandler(Action<Norvelia.Events.NotificationData> onClicked)
		{
			// Like SetReceiver, repeated calls stack handlers on the plugin event.
			UTNotifications.Manager.Instance.OnNotificationClicked += delegate (ReceivedNotification n) {
				onClicked(new Norvelia.Events.NotificationData() {
					Title     = n.title,
					Text      = n.text,
					Data      = n.userData,
					Id        = n.id,
					Profile   = n.notificationProfile,
					BadgeNumber = n.badgeNumber
				} );
			};
		}

		public int PostLocalNotification(string title, string text, System.Collections.Generic.Dictionary<string, string> data, string profile, int badgeId)
		{
			// Incremented before use, so the first id after OnLoad is 1, and the returned value
			// equals the id given to the plugin.
			counter++;
			UTNotifications.Manager.Instance.PostLocalNotification(title, text, counter, data, profile, badgeId);
			return counter;
		}

		public int ScheduleLocalNotification(DateTime when, string title, string text, System.Collections.Generic.Dictionary<string, string> data = null, string profile = "", int badgeId = 0)
		{
			// Shares the counter with PostLocalNotification, so posted and scheduled notifications
			// never get the same id within one load.
			counter++;
			UTNotifications.Manager.Instance.ScheduleNotification(when, title, text, counter, data, profile, badgeId);
			return counter;
		}

		public int ScheduleLocalNotificationRepeating(DateTime when, int intervalInSeconds, string title, string text, System.Collections.Generic.Dictionary<string, string> data, string profile, int badgeId)
		{
			return 0;
		}

		public bool LocalNotificationsEnabled()
		{
			return true;
		}

		public void SetLocalNotificationsEnabled(bool enabled)
		{
		}

		public bool PushNotificationsEnabled()
		{
			return true;
		}

		public void SetPushNotificationsEnabled(bool enabled)
		{
		}

		public void CancelNotification(int id)
		{
		}

		public void HideNotification(int id)
		{
		}

		public void CancelAllNotifications()
		{
		}

		public void HideAllNotifications()
		{
		}

		public void OnLoad()
		{
			// Loads the EventsSettings asset at "Settings/Events" from a Resources folder.
			cachedSettings = Resources.Load(string.Format("{0}Events", "Settings/"), typeof(EventsSettings)) as EventsSettings;
			counter = 0;
			UTNotifications.Manager.Instance.Initialize(cachedSettings.CacheAllNotifications, 1, true);
			// Notifications pending from earlier runs are cancelled only when the settings ask for
			// it, after the plugin has been initialized.
			if (cachedSettings.CancelPendingNotificationsOnStartup)
			{
				UTNotifications.Manager.Instance.CancelAllNotifications();
			}
		}

		public void OnUnload()
		{
		}
	}
}
