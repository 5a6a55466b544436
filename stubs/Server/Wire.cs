// Part of the server stand-in (stubs/Server): the server's own copies of the JSON shapes the SDK
// client sends and reads. Member names match the client's models; nothing here references the game.
using System.Collections.Generic;

namespace Server.Wire
{
    /// <summary>Web op envelope, POSTed as the request body.</summary>
    public sealed class OpModel
    {
        public string Action { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public string ApplicationId { get; set; }
        public string OrganizationId { get; set; }
        public string Data { get; set; }
    }

    /// <summary>Credentials for one authentication method (Token is the password for e-mail).</summary>
    public sealed class AuthenticationModel
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public int Method { get; set; }
        public int Platform { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public sealed class CreateUserModel
    {
        public AuthenticationModel AuthenticationInfo { get; set; }
    }

    /// <summary>Answer of User_Create and User_Login.</summary>
    public sealed class SessionModel
    {
        public string Id { get; set; }
        public string SessionToken { get; set; }
        public List<int> Bindings { get; set; }
        public int AuthenticationMethod { get; set; }
        public bool IsNewAccount { get; set; }
    }

    public sealed class ContainerModel
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }
    }

    public sealed class LanguageModel
    {
        public int Id { get; set; }
        public string LocalizedName { get; set; }
    }

    public sealed class AppStringsRequestModel
    {
        public string ApplicationId { get; set; }
        public int LanguageId { get; set; }
    }

    public sealed class LocalizedAppStringModel
    {
        public int Id { get; set; }
        public string String { get; set; }
    }

    public sealed class LocalizedAppStringsModel
    {
        public List<LocalizedAppStringModel> Strings { get; set; }
    }

    public sealed class ReportModel
    {
        public int Type { get; set; }
        public string UserContent { get; set; }
        public string UserEmail { get; set; }
        public int UserPlatform { get; set; }
    }

    public sealed class TransactionModel
    {
        public string ProductId { get; set; }
        public decimal PurchasePrice { get; set; }
        public string StoreId { get; set; }
        public string TransactionId { get; set; }
    }

    /// <summary>Socket op, one JSON object per line in both directions.</summary>
    public sealed class SocketOpModel
    {
        public int Action { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public string ApplicationId { get; set; }
        public string Instance { get; set; }
        public string Data { get; set; }
    }

    /// <summary>Queue request: grouped by Type and Capacity_Maximum; messages allowed from Capacity_Minimum members.</summary>
    public sealed class JoinGroupModel
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Region { get; set; }
        public int Capacity_Minimum { get; set; }
        public int Capacity_Maximum { get; set; }
        public string SharedData { get; set; }
        public string UserData { get; set; }
    }

    /// <summary>State of a group as the server tells its members.</summary>
    public sealed class GroupModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Region { get; set; }
        public int Capacity_Minimum { get; set; }
        public int Capacity_Maximum { get; set; }
        public string SharedData { get; set; }
        public List<string> Members { get; set; }
    }

    /// <summary>SocketOpModel.Action values (the client's Groups_SocketActions).</summary>
    public enum SocketActions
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
}
