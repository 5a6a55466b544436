// Stand-in for the UTNotifications plug-in (local notifications on a phone). It plays the device:
// a posted notification is "received" on a later frame, a scheduled one when its time comes on the
// frame clock (unscaled frame time), and a host or test can click a shown notification with Click(id).
// Nothing leaves this process.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    /// <summary>A notification as the plug-in hands it to the game.</summary>
    public class ReceivedNotification
    {
        public string title;
        public string text;
        public int id;
        public IDictionary<string, string> userData;
        public string notificationProfile;
        public int badgeNumber;
    }

    public class Manager : MonoBehaviour
    {
        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);
        public delegate void OnNotificationClickHandler(ReceivedNotification notification);

        public event OnNotificationsReceivedHandler OnNotificationsReceived;
        public event OnNotificationClickHandler OnNotificationClicked;

        class Pending { public ReceivedNotification notification; public float secondsLeft; public int frame; }

        static Manager instance;
        readonly List<Pending> pending = new List<Pending>();
        readonly List<ReceivedNotification> shown = new List<ReceivedNotification>();
        bool handleReceived = true;

        public static Manager Instance
        {
            get
            {
                if (instance == null)
                {
                    var host = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(host);
                    instance = host.AddComponent<Manager>();
                }
                return instance;
            }
        }

        /// <summary>Notifications the device has shown and not cancelled (host side: what can be clicked).</summary>
        public IList<ReceivedNotification> ShownNotifications { get { return shown.AsReadOnly(); } }

        /// <summary>Notifications still waiting for their time (host side).</summary>
        public int PendingCount { get { return pending.Count; } }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            handleReceived = willHandleReceivedNotifications;
            return true;
        }

        public void PostLocalNotification(string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            ScheduleNotification(0, title, text, id, userData, notificationProfile, badgeNumber);
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            ScheduleNotification((float)(triggerDateTime - DateTime.Now).TotalSeconds, title, text, id, userData, notificationProfile, badgeNumber);
        }

        public void ScheduleNotification(float triggerInSeconds, string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            Cancel(id);
            pending.Add(new Pending {
                secondsLeft = triggerInSeconds, frame = Time.frameCount,
                notification = new ReceivedNotification {
                    title = title, text = text, id = id,
                    userData = userData ?? new Dictionary<string, string>(),
                    notificationProfile = notificationProfile, badgeNumber = badgeNumber } });
        }

        public void CancelAllNotifications()
        {
            pending.Clear();
            shown.Clear();
        }

        /// <summary>Host side: the user taps the shown notification with this id. False if none is shown.</summary>
        public bool Click(int id)
        {
            var n = shown.Find(x => x.id == id);
            if (n == null) { return false; }
            shown.Remove(n);
            if (OnNotificationClicked != null) { OnNotificationClicked(n); }
            return true;
        }

        void Cancel(int id)
        {
            pending.RemoveAll(p => p.notification.id == id);
            shown.RemoveAll(n => n.id == id);
        }

        void Update()
        {
            var due = new List<ReceivedNotification>();
            foreach (var p in pending.ToArray())
            {
                if (p.frame == Time.frameCount) { continue; }
                p.secondsLeft -= Time.unscaledDeltaTime;
                if (p.secondsLeft <= 0)
                {
                    pending.Remove(p);
                    shown.Add(p.notification);
                    due.Add(p.notification);
                }
            }
            if (due.Count > 0 && handleReceived && OnNotificationsReceived != null) { OnNotificationsReceived(due); }
        }
    }
}
