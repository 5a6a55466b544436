using System;
using System.Collections.Generic;

using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models.Client;


namespace Norvelia
{
    /// <summary>
    /// System for handling multiplayer groups based on Norvelia systems. This allows a game
    /// to establish a socket connection to the proper region that the user resides in and be
    /// matched to others in that region. This is device-based rather than user-based. A device
    /// can connect to a specific region and be matched with X other devices where X represents the
    /// amount devices that creates a full or pre-defined group capacity.
    /// </summary>
    public static class Groups
    {
        /// <summary>
        /// Event raised when a group matchmaking request has been accepted by 
        /// the server and has been added to a queue for matching to a group by the service.
        /// This event provides a way to know when a device has been queued for a group.
        /// </summary>
        public static event Action<string> OnGroupQueued;

        /// <summary>
        /// Event raised when the Norvelia service has successfully matched a user to a group and the group is in "Idle" status.
        /// Once this event has successfully raised, the device and all devices within the group will be able to send and
        /// receive messages, assuming there are more than X devices within the group. X represents the "Minimum" amount of
        /// devices that can be within a group to allow messages.
        /// </summary>
        public static event Action<string> OnGroupJoined;

        /// <summary>
        /// Event raised when the device has left the current group and the group has been closed by the service.
        /// </summary>
        public static event Action<string> OnGroupClosed;

        /// <summary>
        /// Event raised on receiving a group message or a broadcast message from the server for the group.
        /// </summary>
        public static event Action<string, string, string> OnGroupMessageReceived;

        /// <summary>
        /// Event raised when a new group member has entered the group.
        /// </summary>
        public static event Action<string, string> OnGroupMemberEntered;

        /// <summary>
        /// Event raised when a current group member has exited the group.
        /// </summary>
        public static event Action<string, string> OnGroupMemberExited;

        #region Public Helper Methods

        /// <summary>
        /// Sends a request to join a group based on the specified join group model request. The from the model determines
        /// how the group will be matched and what the capacity limits will be during the match up. At this time, region
        /// is not utilized, but eventually will become a widely used concept for matching with peers based on region.
        /// </summary>
        /// <param name="model">JoinGroupModel that contains the rules to how the device in the group.</param>
		public static void Join(JoinGroupModel model)
        {
            // All three validation options are Required, which is stricter than the data calls,
            // and a failure is only logged because Join has no callback.
            Manager.ResponseTypes result = Manager.Validate(
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required);

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to join a group. Result [{0}]", result.ToString());
                return;
            }

            // A session is needed because its Id and SessionToken are sent with every socket
            // operation.
            var session = Manager.GetSession();
            if (session == null)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to join a group. Session is invalid.");
                return;
            }

            UnityEngine.Debug.LogFormat("Requesting to join group: Capacity [{0}, {1}], Name [{2}], Region [{3}], Shared [{4}] Type [{5}] UserData [{6}]", 
                model.Capacity_Maximum,
                model.Capacity_Minimum,
                model.Name,
                model.Region,
                model.SharedData,
                model.Type, 
                model.UserData);
            
            // A join sends the serialized model with an empty Instance, since no group id exists
            // yet. The group id comes back later through OnGroupQueued and OnGroupJoined.
            var op = new SocketOpModel()
            {
                Action = (int)Groups_SocketActions.Queue,
                UserId = session.Id, 
                Token = session.SessionToken,
                ApplicationId = global::Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = string.Empty,
                Data = global::Norvelia.Core.Client.Modules.Manager.Serialize(model)
            };
            UnityEngine.Debug.LogFormat("Requesting to join group: Serialized [{0}]",
                    op.Data);
            // This only sends the request. Its outcome reaches the game only through the Groups
            // events.
            global::Norvelia.Core.Client.Modules.Manager.SendSocketOp(op);
        }

        /// <summary>
        /// Requests to leave the current group by group identified that is specified. Once the action has
        /// completed, both norvelia service and the device will consider the group closed and all devices
        /// within the group will have their cached group data cleared. The service will remove all known
        /// references and all additional requests to send messages or broadcast will end up in an error
        ///  state with the message indicating the group is no longer valid.
        /// </summary>
        /// <param name="groupId">Group identifier to close and dispose.</param>
        public static void Leave(string groupId)
        {
            Manager.ResponseTypes result = Manager.Validate(
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required);

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to leave a group. Result [{0}]", result.ToString());
                return;
            }

            var session = Manager.GetSession();
            if (session == null)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to leave a group. Session is invalid.");
                return;
            }

            // Instance carries the group id to close. Data is not set for this action.
            var op = new SocketOpModel()
            {
                Action = (int)Groups_SocketActions.Close,
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = global::Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = groupId
            };
            global::Norvelia.Core.Client.Modules.Manager.SendSocketOp(op);
        }

        /// <summary>
        /// Sends a message to everyone in the current group by group identified that is specified. This message is peer-to-peer in
        /// nature, as all devices within the group are considered peers. How this information is utilized is based on the
        /// implementation of each device participating in the group. Messages are converted to MessengerModel objects
        /// that contain the device id, or the UniqueId within the framework) and the message almost formatted as a JSON
        /// object. When the message is received, it is parsed back to a MessengerModel for usage on the device receiving the
        /// message and the message body is parsed to a string, another JSON object, a special formatted string, and
        /// so on. Every game designer may need to know what
        /// systems the other participants are using and what expectations utilized within the game to determine
        /// how the information will be handled, but typically this information can be anything.
        /// </summary>
        /// <param name="groupId">Group identifier to send the message to.</param>
        /// <param name="message">Message to send to the group</param>
        /// <param name="includeSelf">Determines if the original sender of the message is inclduded in the broadcast of the message.</param>
		public static void SendMessage(string groupId, string message, bool includeSelf = false)
        {
            Manager.ResponseTypes result = Manager.Validate(
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required,
                Manager.ValidationOptions.Required);

            if (result != Manager.ResponseTypes.SUCCESS)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to send message to group. Result [{0}]", result.ToString());
                return;
            }

            var session = Manager.GetSession();
            if (session == null)
            {
                UnityEngine.Debug.LogErrorFormat("Unable to send message to group. Session is invalid.");
                return;
            }
            
            // With includeSelf the MessageSelf action is used, and without it Message is used. The
            // message text goes unchanged in Data.
            var op = new SocketOpModel()
            {
                Action = includeSelf ? (int)Groups_SocketActions.MessageSelf : (int)Groups_SocketActions.Message,
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = global::Norvelia.Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = groupId,
                Data = message
            };
            global::Norvelia.Core.Client.Modules.Manager.SendSocketOp(op);
        }

        #endregion

        #region Public Helper Static Methods

        /// <summary>
        /// Static class that provides helper methods handling the meta state of a group, when available.
        /// </summary>
        public static class Utils
        {
            #region Public Helper Methods

            /// <summary>
            /// Returns the current state of the group based on the group identifier.
            /// </summary>
            /// <param name="groupId">Represents group identifier for the group and it's underlying structures.</param>
            /// <returns>GroupModel of the group based on the group identifier.</returns>
			public static GroupModel GetGroup(string groupId)
            {
                // Returns null for an unknown group id rather than throwing. A null groupId would
                // throw in ContainsKey.
                if (global::Norvelia.Core.Client.Modules.Manager.CurrentGroups.ContainsKey(groupId))
                    return global::Norvelia.Core.Client.Modules.Manager.CurrentGroups[groupId];

                return null;
            }

            #endregion
        }

        /// <summary>
        /// Static class the helps event systems, such as:
        /// GroupMatchmakingClient to report an event back to the group systems.
        /// </summary>
        public static class Internal
        {
            #region Internal Helper Methods

            /// <summary>
            /// These methods raise the Groups events from outside the class, since a C# event can
            /// only be invoked from inside its declaring type. Each one checks for subscribers
            /// first.
            /// </summary>
            public static void GroupQueued(string groupId)
            {
                if (Groups.OnGroupQueued != null)
                    Groups.OnGroupQueued(groupId);
            }

            public static void GroupJoined(string groupId)
            {
                if (Groups.OnGroupJoined != null)
                    Groups.OnGroupJoined(groupId);
            }

            public static void GroupClosed(string groupId)
            {
                if (Groups.OnGroupClosed != null)
                    Groups.OnGroupClosed(groupId);
            }

            public static void GroupMessageReceived(string groupId, string senderId, string message)
            {
                if (Groups.OnGroupMessageReceived != null)
                    Groups.OnGroupMessageReceived(groupId, senderId, message);
            }

            public static void GroupMemberEntered(string groupId, string memberId)
            {
                if (Groups.OnGroupMemberEntered != null)
                    Groups.OnGroupMemberEntered(groupId, memberId);
            }

            public static void GroupMemberExited(string groupId, string memberId)
            {
                if (Groups.OnGroupMemberExited != null)
                    Groups.OnGroupMemberExited(groupId, memberId);
            }

            #endregion
        }

        #endregion
    }
}
