#region Using Directives

using System.Collections.Generic;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.Modules.Events;
using Norvelia.Core.Shared.Utilities;

#endregion

namespace Norvelia
{
    /// <summary>
    /// System the manages all event-based types that support event handlers and dispatching events based
    /// on the event system context. Example types are notifications and ads.
    /// </summary>
    public static class Events
    {
        /// <summary>
        /// Event types supports by the event SDK. More values will be added and supports
        /// common event types.
        /// </summary>
        [System.Flags]
        public enum EventTypes
        {
            /// <summary>
            /// Notification is 0, so as a Flags value it carries no bit. This is why the methods
            /// here do not filter modules by type.
            /// </summary>
            Notification = 0
        }

        #region Public Helper Methods

        /// <summary>
        /// Sets the event receiver for when an event is recieved.
        /// </summary>
        /// <param name="onReceived">Event callback method to set on receiving event.</param>
        public static void SetReceiver(System.Action<NotificationData> onReceived)
        {
            // Every registered event module gets the receiver, and with none registered the call
            // does nothing.
            List<IEvents> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;

                internalModule.SetReceiver(onReceived);
            }
        }

        /// <summary>
        /// Sets the on click handler for when an event is clicked.
        /// </summary>
        /// <param name="onClicked">Event callback method to set on clicking an event.</param>
        public static void SetClickHandler(System.Action<NotificationData> onClicked)
        {
            List<IEvents> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;

                internalModule.SetClickHandler(onClicked);
            }
        }

        /// <summary>
        /// Posts a local notification based on the event module settings.
        /// </summary>
        /// <param name="title">Title of the notification or message to display on the notification.</param>
        /// <param name="message">Message to display to the user on notifications that render messages.</param>
        /// <param name="data">Data Dictionary to add additional data fields to be passed back on notification click.</param>
        /// <param name="profile">Event profile to utilized on Android notifications.</param>
        /// <param name="badge">Badge number to apply to the notification, if applicable.</param>
        public static void PostLocalNotification(string title, string message, 
            Dictionary<string, string> data = null, string profile = "", int badge = 0)
        {
            // The notification is posted once per event module, so with several modules registered
            // it may be shown more than once.
            List<IEvents> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;

                internalModule.PostLocalNotification(title, message, data, profile, badge);
            }
        }

        /// <summary>
        /// Schedules a local notification based on a specific DateTime.
        /// </summary>
        /// <param name="title">Title of the notification or message to display on the notification.</param>
        /// <param name="message">Message to display to the user on notifications that render messages.</param>
        /// <param name="whenToDisplay">DateTime when to post and display the notification.</param>
        /// <param name="data">Data Dictionary to add additional data fields to be passed back on notification click.</param>
        /// <param name="profile">Event profile to utilized on Android notifications.</param>
        /// <param name="badge">Badge number to apply to the notification, if applicable.</param>
        public static void ScheduleLocalNotification(string title, string message, 
            System.DateTime whenToDisplay, Dictionary<string, string> data = null, string profile = "", int badge = 0)
        {
            List<IEvents> modules = Utils.GetModules();
            var enumerator = modules.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var internalModule = enumerator.Current;

                // The module takes whenToDisplay as its first argument, which is a different order
                // from this method's own parameters.
                internalModule.ScheduleLocalNotification(whenToDisplay, title, message, data, profile, badge);
            }
        }

        #endregion

        #region Public Helper Classes

        /// <summary>
        /// Class that represents all possible notification types supported by the Norvelia SDK.
        /// </summary>
        [System.Serializable]
        public class NotificationData
        {
            #region Public Properties

            public string Title { get; set; }

            public string Text { get; set; }

            public int Id { get; set; }

            public IDictionary<string, string> Data { get; set; }

            public string Profile { get; set; }

            public int BadgeNumber { get; set; }

            #endregion

            #region Constructors

            public NotificationData()
            {
                // Data starts as an empty dictionary rather than null, so readers can index it
                // without a null check unless it is assigned later.
                Data = new Dictionary<string, string>();
            }

            #endregion
        }

        #endregion

        #region Public Helper Static Methods

        /// <summary>
        /// Static class that provides helper methods to get a list of event modules and load
        /// all possible event types supported by the event SDK.
        /// </summary>
		public static class Utils
        {
            #region Module Methods

            /// <summary>
            /// Every module registered under the Events category is cast to IEvents, and a module
            /// that does not implement it throws InvalidCastException.
            /// </summary>
            public static List<IEvents> GetModules()
            {
                List<IEvents> typedModules = new List<IEvents>();
                List<IModule> modules = global::Norvelia.Core.Client.Modules.Manager.GetModules(global::Norvelia.Core.Client.Modules.Modules.Events);
                if (modules == null)
                    return typedModules;

                foreach (var module in modules)
                    typedModules.Add((IEvents)module);

                return typedModules;
            }

            /// <summary>
            /// One module is created for each value defined in EventTypes.
            /// </summary>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();

                // Load IOC Utilities
                foreach (var value in System.Enum.GetValues(typeof(EventTypes)))
                {
                    switch ((EventTypes)value)
                    {
                        case EventTypes.Notification:
                            modules.Add(new Notifications());
                            break;
                    }
                }

                return modules;
            }

            #endregion
        }

        #endregion
    }
}
