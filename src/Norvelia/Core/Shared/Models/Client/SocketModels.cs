using System.Collections.Generic;

namespace Norvelia.Core.Shared.Models.Client
{
    /// <summary>
    /// One socket op, sent and received as one line of JSON (see JsonTCPClient).
    /// </summary>
    public class SocketOpModel
    {
        public int Action { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public string ApplicationId { get; set; }
        public string Instance { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Socket actions. Queue, Close, Message and MessageSelf go to the server; the server answers
    /// with Message (a delivered message), Queued, Joined, MemberEntered, MemberExited, Closed or Error.
    /// </summary>
    public enum Groups_SocketActions
    {
        Queue = 0,
        Close = 1,
        Message = 2,
        MessageSelf = 3,
        Queued = 4,
        Joined = 5,
        MemberEntered = 6,
        MemberExited = 7,
        Closed = 8,
        Error = 9
    }

    /// <summary>
    /// A request to be queued into a group of the given Type, filled up to Capacity_Maximum and
    /// open for messages from Capacity_Minimum members.
    /// </summary>
    public class JoinGroupModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Region { get; set; }
        public int Capacity_Minimum { get; set; }
        public int Capacity_Maximum { get; set; }
        public string SharedData { get; set; }
        public string UserData { get; set; }
    }

    /// <summary>
    /// A group as the server reports it.
    /// </summary>
    public class GroupModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Region { get; set; }
        public int Capacity_Minimum { get; set; }
        public int Capacity_Maximum { get; set; }
        public string SharedData { get; set; }
        public List<string> Members { get; set; } = new List<string>();
    }
}
