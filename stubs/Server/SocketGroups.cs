// Part of the server stand-in (stubs/Server): the TCP side. One JSON SocketOpModel per line in
// both directions; groups are queued by type and capacity, formed when full, messaged and closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server.Wire;

namespace Server
{
    internal sealed class SocketGroups
    {
        const int MaxConnections = 256;
        const int MaxGroups = 1000;
        const int MaxCapacity = 64;
        const int MaxLineChars = 64 * 1024;

        sealed class Connection
        {
            public TcpClient Client;
            public StreamWriter Writer;
        }

        sealed class Member
        {
            public Connection Connection;
            public string UserId;
        }

        sealed class Group
        {
            public string Key;
            public string AppId;
            public GroupModel Model;
            public readonly List<Member> Members = new List<Member>();
            public bool Formed;
        }

        readonly TcpListener listener;
        readonly WebOps web;
        readonly object gate = new object();
        readonly HashSet<Connection> connections = new HashSet<Connection>();
        readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();
        volatile bool stopped;

        public int Port { get; }

        SocketGroups(TcpListener listener, WebOps web)
        {
            this.listener = listener;
            this.web = web;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public static SocketGroups Start(int port, WebOps web)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var server = new SocketGroups(listener, web);
            Task.Run(server.AcceptLoop);
            return server;
        }

        public void Stop()
        {
            stopped = true;
            try { listener.Stop(); } catch (Exception) { }
            Connection[] open;
            lock (gate) { open = connections.ToArray(); connections.Clear(); groups.Clear(); }
            foreach (Connection c in open) c.Client.Close();
        }

        async Task AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch (Exception) { if (stopped) return; continue; }
                var connection = new Connection { Client = client };
                lock (gate)
                {
                    if (connections.Count >= MaxConnections) { client.Close(); continue; }
                    connections.Add(connection);
                }
                _ = Task.Run(() => Serve(connection));
            }
        }

        async Task Serve(Connection connection)
        {
            try
            {
                NetworkStream stream = connection.Client.GetStream();
                stream.WriteTimeout = 5000;
                connection.Writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                var reader = new StreamReader(stream, Encoding.UTF8);
                var line = new StringBuilder();
                var buffer = new char[4096];
                int n;
                while (!stopped && (n = await reader.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        if (buffer[i] == '\n')
                        {
                            string text = line.ToString().Trim();
                            line.Clear();
                            if (text.Length > 0) Handle(connection, text);
                        }
                        else if (line.Length >= MaxLineChars) return;
                        else line.Append(buffer[i]);
                    }
                }
            }
            catch (Exception) { }
            finally { Drop(connection); }
        }

        static void Send(Connection to, SocketOpModel op)
        {
            string text = JsonConvert.SerializeObject(op);
            try { lock (to) to.Writer?.WriteLine(text); }
            catch (Exception) { to.Client.Close(); }
        }

        void Handle(Connection from, string text)
        {
            JObject request;
            try { request = JObject.Parse(text); }
            catch (JsonException) { Send(from, Error(null, null, null, "not a JSON object")); return; }

            string userId = (string)request["UserId"];
            string appId = (string)request["ApplicationId"];
            string instance = (string)request["Instance"];
            string data = (string)request["Data"];
            JToken actionToken = request["Action"];
            int action = -1;
            if (actionToken != null && (actionToken.Type == JTokenType.Integer || actionToken.Type == JTokenType.String))
                int.TryParse(actionToken.ToString(), out action);

            var outbox = new List<(Connection, SocketOpModel)>();
            if (action < (int)SocketActions.Queue || action > (int)SocketActions.MessageSelf)
                outbox.Add((from, Error(userId, appId, instance, "unknown op: " + actionToken)));
            else if (!web.IsSession(userId, (string)request["Token"]))
                outbox.Add((from, Error(userId, appId, instance, "bad session")));
            else lock (gate)
            {
                switch ((SocketActions)action)
                {
                    case SocketActions.Queue: Queue(from, userId, appId, data, outbox); break;
                    case SocketActions.Close: Close(from, userId, appId, instance, outbox); break;
                    default: Message(from, userId, appId, instance, data, action == (int)SocketActions.MessageSelf, outbox); break;
                }
            }
            foreach (var (to, op) in outbox) Send(to, op);
        }

        static SocketOpModel Error(string userId, string appId, string instance, string reason) =>
            new SocketOpModel { Action = (int)SocketActions.Error, UserId = userId, ApplicationId = appId, Instance = instance, Data = reason };

        static SocketOpModel Event(SocketActions action, Group group, string userId, bool withModel) => new SocketOpModel
        {
            Action = (int)action,
            UserId = userId,
            ApplicationId = group.AppId,
            Instance = group.Model.Id,
            Data = withModel ? JsonConvert.SerializeObject(group.Model) : null
        };

        void Queue(Connection from, string userId, string appId, string data, List<(Connection, SocketOpModel)> outbox)
        {
            JoinGroupModel join = null;
            try { join = JsonConvert.DeserializeObject<JoinGroupModel>(data ?? ""); } catch (JsonException) { }
            if (join == null || join.Capacity_Maximum < 1 || join.Capacity_Maximum > MaxCapacity)
            {
                outbox.Add((from, Error(userId, appId, null, "join needs a capacity from 1 to " + MaxCapacity)));
                return;
            }
            string key = (appId ?? "") + "\n" + (join.Type ?? "") + "\n" + join.Capacity_Maximum;
            if (groups.Values.Any(g => g.Key == key && !g.Formed && g.Members.Any(m => m.Connection == from)))
            {
                outbox.Add((from, Error(userId, appId, null, "already queued")));
                return;
            }
            Group group = groups.Values.FirstOrDefault(g => g.Key == key && !g.Formed);
            if (group == null)
            {
                if (groups.Count >= MaxGroups)
                {
                    outbox.Add((from, Error(userId, appId, null, "too many groups")));
                    return;
                }
                group = new Group
                {
                    Key = key,
                    AppId = appId,
                    Model = new GroupModel
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        Name = join.Name,
                        Type = join.Type,
                        Region = join.Region,
                        Capacity_Minimum = Math.Clamp(join.Capacity_Minimum, 1, join.Capacity_Maximum),
                        Capacity_Maximum = join.Capacity_Maximum,
                        SharedData = join.SharedData,
                        Members = new List<string>()
                    }
                };
                groups[group.Model.Id] = group;
            }
            group.Members.Add(new Member { Connection = from, UserId = userId });
            group.Model.Members.Add(userId);

            outbox.Add((from, Event(SocketActions.Queued, group, userId, true)));
            foreach (Member other in group.Members.Where(m => m.Connection != from))
                outbox.Add((other.Connection, Event(SocketActions.MemberEntered, group, userId, true)));
            if (group.Members.Count >= group.Model.Capacity_Maximum)
            {
                group.Formed = true;
                foreach (Member member in group.Members)
                    outbox.Add((member.Connection, Event(SocketActions.Joined, group, member.UserId, true)));
            }
        }

        /// <summary>Leaving a formed group closes it for everyone; leaving a queue only removes the sender.</summary>
        void Close(Connection from, string userId, string appId, string groupId, List<(Connection, SocketOpModel)> outbox)
        {
            if (groupId == null || !groups.TryGetValue(groupId, out Group group) || !group.Members.Any(m => m.Connection == from))
            {
                outbox.Add((from, Error(userId, appId, groupId, "not in that group")));
                return;
            }
            if (group.Formed)
            {
                groups.Remove(groupId);
                foreach (Member member in group.Members)
                    outbox.Add((member.Connection, Event(SocketActions.Closed, group, member.UserId, false)));
                return;
            }
            Leave(group, group.Members.First(m => m.Connection == from), outbox);
            outbox.Add((from, Event(SocketActions.Closed, group, userId, false)));
        }

        /// <summary>Removes one member and tells the others; a formed group left below its minimum, or empty, closes.</summary>
        void Leave(Group group, Member leaving, List<(Connection, SocketOpModel)> outbox)
        {
            group.Members.Remove(leaving);
            group.Model.Members.Remove(leaving.UserId);
            foreach (Member other in group.Members)
                outbox.Add((other.Connection, Event(SocketActions.MemberExited, group, leaving.UserId, true)));
            bool close = group.Members.Count == 0 || (group.Formed && group.Members.Count < group.Model.Capacity_Minimum);
            if (!close) return;
            groups.Remove(group.Model.Id);
            foreach (Member member in group.Members)
                outbox.Add((member.Connection, Event(SocketActions.Closed, group, member.UserId, false)));
        }

        void Message(Connection from, string userId, string appId, string groupId, string message, bool includeSelf, List<(Connection, SocketOpModel)> outbox)
        {
            if (groupId == null || !groups.TryGetValue(groupId, out Group group) || !group.Members.Any(m => m.Connection == from))
                outbox.Add((from, Error(userId, appId, groupId, "not in that group")));
            else if (!group.Formed || group.Members.Count < group.Model.Capacity_Minimum)
                outbox.Add((from, Error(userId, appId, groupId, "group not open for messages")));
            else
                foreach (Member member in group.Members.Where(m => includeSelf || m.Connection != from))
                    outbox.Add((member.Connection, new SocketOpModel
                    {
                        Action = (int)SocketActions.Message,
                        UserId = userId,
                        ApplicationId = appId,
                        Instance = groupId,
                        Data = message
                    }));
        }

        /// <summary>A dropped connection leaves every group it was in.</summary>
        void Drop(Connection connection)
        {
            var outbox = new List<(Connection, SocketOpModel)>();
            lock (gate)
            {
                connections.Remove(connection);
                foreach (Group group in groups.Values.ToList())
                    foreach (Member member in group.Members.Where(m => m.Connection == connection).ToList())
                        Leave(group, member, outbox);
            }
            connection.Client.Close();
            foreach (var (to, op) in outbox) if (to != connection) Send(to, op);
        }
    }
}
