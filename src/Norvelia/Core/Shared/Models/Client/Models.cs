using System.Collections.Generic;

namespace Norvelia.Core.Shared.Models.Client
{
    /// <summary>
    /// Envelope of every web op: one HTTP endpoint, the op named by Action, its payload in Data
    /// (a JSON string or a plain string, as each caller builds it).
    /// </summary>
    public class OpModel
    {
        public string Action { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
        public string ApplicationId { get; set; }
        public string OrganizationId { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// A signed-in session as the server answers User_Create / User_Login.
    /// </summary>
    public class SessionModel
    {
        public string Id { get; set; }
        public string SessionToken { get; set; }
        /// <summary>The AuthenticationMethods (as ints) bound to the account.</summary>
        public List<int> Bindings { get; set; } = new List<int>();
        /// <summary>The AuthenticationMethods value (as int) this session signed in with.</summary>
        public int AuthenticationMethod { get; set; }
        public bool IsNewAccount { get; set; }
    }

    /// <summary>
    /// Credentials of one sign-in method (Data of User_Login, User_Bind, User_Unbind).
    /// </summary>
    public class AuthenticationModel
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public int Method { get; set; }
        public int Platform { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
    }

    /// <summary>
    /// Data of User_Create.
    /// </summary>
    public class CreateUserModel
    {
        public AuthenticationModel AuthenticationInfo { get; set; }
    }

    /// <summary>
    /// A named data container of one user (UserId "0" = the app's public metadata).
    /// </summary>
    public class ContainerModel
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// One entry of the app's language list (Localization_Get_App_Languages).
    /// </summary>
    public class LanguageModel
    {
        public int Id { get; set; }
        public string LocalizedName { get; set; }
    }

    /// <summary>
    /// Data of Localization_Get_App_Strings.
    /// </summary>
    public class AppStringsRequestModel
    {
        public string ApplicationId { get; set; }
        public int LanguageId { get; set; }
    }

    /// <summary>
    /// The app's strings in one language (answer of Localization_Get_App_Strings).
    /// </summary>
    public class LocalizedAppStringsModel
    {
        public List<LocalizedAppStringModel> Strings { get; set; } = new List<LocalizedAppStringModel>();
    }

    public class LocalizedAppStringModel
    {
        public int Id { get; set; }
        public string String { get; set; }
    }

    /// <summary>
    /// Data of Report_Submit.
    /// </summary>
    public class ReportModel
    {
        public int Type { get; set; }
        public string UserContent { get; set; }
        public string UserEmail { get; set; }
        public int UserPlatform { get; set; }
    }

    /// <summary>
    /// Data of Transaction_Validate.
    /// </summary>
    public class TransactionModel
    {
        public string ProductId { get; set; }
        public decimal PurchasePrice { get; set; }
        public string StoreId { get; set; }
        public string TransactionId { get; set; }
    }

    /// <summary>
    /// Answer of the start-up check (op "Application_Check", Data = the app version).
    /// </summary>
    public class ApplicationCheckModel
    {
        public bool Online { get; set; }
        public string MinimumVersion { get; set; }
    }

    /// <summary>
    /// Language ids as the server numbers them (an id without a name here still casts and works).
    /// Default (= Undefined) means "nothing loaded"; ENGLISH is the font-size fallback of
    /// LocalizedText.
    /// </summary>
    public enum Languages
    {
        Default = 0,
        Undefined = Default,
        ENGLISH = 1,
        SPANISH = 2,
        FRENCH = 3,
        GERMAN = 4
    }
}
