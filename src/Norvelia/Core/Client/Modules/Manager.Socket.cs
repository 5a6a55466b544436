using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.TCP;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules
{
    /// <summary>
    /// The socket side of the SDK: one JsonTCPClient to Settings.SocketHost:SocketPort, socket ops
    /// out (SendSocketOp) and group events in (raised through Norvelia.Groups.Internal on the frame
    /// loop), with CurrentGroups kept as the server reports the groups.
    /// </summary>
    public partial class Manager
    {
        /// <summary>True from a successful Connect until Disconnect or the server closes the socket.</summary>
        public static bool connected { get; private set; }

        /// <summary>Groups this device is queued in or a member of, by group id.</summary>
        public static IDictionary<string, GroupModel> CurrentGroups { get; } = new Dictionary<string, GroupModel>();

        public JsonTCPClient<SocketOpModel> client { get; private set; }

        public void Connect()
        {
            if (connected && client != null && client.isConnected) return;

            Disconnect();
            client = new JsonTCPClient<SocketOpModel>();
            client.OnDebugMessage += message => Debug.LogFormat("Norvelia socket: {0}", message);
            client.OnError += error => Debug.LogWarningFormat("Norvelia socket error: {0}", error.Message);
            client.OnMessageRecieved += OnSocketOp;
            client.Connect(Settings.SocketHost, Settings.SocketPort);

            connected = client.isConnected;
            if (connected) global::Norvelia.Manager.Internal.ClientConnected();
        }

        public void Disconnect()
        {
            bool wasConnected = connected;
            connected = false;
            CurrentGroups.Clear();
            if (client != null) client.Disconnect();
            if (wasConnected) global::Norvelia.Manager.Internal.ClientDisconnected();
        }

        public static void SendSocketOp(SocketOpModel op)
        {
            if (instance == null || instance.client == null || !connected)
            {
                Debug.LogError("Norvelia: socket op not sent, no socket connection. Call Norvelia.Manager.Connect first.");
                return;
            }
            instance.client.SendMessage(op);
        }

        partial void UpdateSocket()
        {
            if (client == null) return;
            client.Update();

            if (connected && !client.isConnected)
            {
                connected = false;
                CurrentGroups.Clear();
                global::Norvelia.Manager.Internal.ClientDisconnected();
            }
        }

        /// <summary>
        /// One op from the server: Instance is the group id, UserId the member it is about (or the
        /// sender of a message), Data the group's JSON (or the message text).
        /// </summary>
        void OnSocketOp(SocketOpModel op)
        {
            if (op == null) return;
            global::Norvelia.Manager.Internal.ClientUpdated();
            string groupId = op.Instance;

            switch ((Groups_SocketActions)op.Action)
            {
                case Groups_SocketActions.Queued:
                    TrackGroup(op);
                    global::Norvelia.Groups.Internal.GroupQueued(groupId);
                    break;
                case Groups_SocketActions.Joined:
                    TrackGroup(op);
                    global::Norvelia.Groups.Internal.GroupJoined(groupId);
                    break;
                case Groups_SocketActions.MemberEntered:
                    TrackGroup(op);
                    global::Norvelia.Groups.Internal.GroupMemberEntered(groupId, op.UserId);
                    break;
                case Groups_SocketActions.MemberExited:
                    TrackGroup(op);
                    global::Norvelia.Groups.Internal.GroupMemberExited(groupId, op.UserId);
                    break;
                case Groups_SocketActions.Closed:
                    if (groupId != null) CurrentGroups.Remove(groupId);
                    global::Norvelia.Groups.Internal.GroupClosed(groupId);
                    break;
                case Groups_SocketActions.Message:
                case Groups_SocketActions.MessageSelf:
                    global::Norvelia.Groups.Internal.GroupMessageReceived(groupId, op.UserId, op.Data);
                    break;
                default:
                    Debug.LogWarningFormat("Norvelia socket op [{0}] refused for [{1}]: {2}", op.Action, groupId, op.Data);
                    break;
            }
        }

        static void TrackGroup(SocketOpModel op)
        {
            if (op.Instance == null) return;
            GroupModel group = Deserialize<GroupModel>(op.Data);
            if (group != null) CurrentGroups[op.Instance] = group;
            else if (!CurrentGroups.ContainsKey(op.Instance)) CurrentGroups[op.Instance] = new GroupModel { Id = op.Instance };
        }
    }
}
