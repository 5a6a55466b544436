// Part of the server stand-in (stubs/Server): the web ops and the in-memory state behind them
// (users with their bindings, sessions, containers, kept reports and transactions).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server.Wire;

namespace Server
{
    internal sealed class WebOps
    {
        /// <summary>Authentication method numbers as the client's AuthenticationMethods enum casts them.</summary>
        internal const int MethodEmail = 2;

        const int MaxUsers = 10000;
        const int MaxSessions = 10000;
        const int MaxContainers = 10000;
        const int MaxKept = 1000;
        const string PublicUserId = "0";

        sealed class User
        {
            public string Id;
            /// <summary>Method -> (binding id, secret). One binding per method.</summary>
            public readonly Dictionary<int, (string Id, string Secret)> Bindings = new Dictionary<int, (string, string)>();
        }

        sealed class StoredContainer
        {
            public string Data;
            public int Version;
        }

        readonly object gate = new object();
        readonly LocalizationData localization;
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<(int, string), User> byBinding = new Dictionary<(int, string), User>();
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        readonly Dictionary<(string App, string User, string Name), StoredContainer> containers = new Dictionary<(string, string, string), StoredContainer>();
        readonly List<KeptReport> reports = new List<KeptReport>();
        readonly List<KeptTransaction> transactions = new List<KeptTransaction>();
        int nextUserId = 1000;

        public bool AllowTransactions;
        public string MinimumVersion = "0";

        public WebOps(LocalizationData localization) { this.localization = localization; }

        public IReadOnlyList<KeptReport> GetReports() { lock (gate) return reports.ToArray(); }
        public IReadOnlyList<KeptTransaction> GetTransactions() { lock (gate) return transactions.ToArray(); }

        public void SetContainer(string applicationId, string userId, string name, string json)
        {
            lock (gate) Store(applicationId, userId, name, json);
        }

        /// <summary>True when token is a live session of userId (the socket side asks too).</summary>
        public bool IsSession(string userId, string token)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token)) return false;
            lock (gate) return sessions.TryGetValue(token, out string owner) && owner == userId;
        }

        public WebAnswer Handle(string body)
        {
            OpModel op = Read<OpModel>(body);
            if (op == null || string.IsNullOrEmpty(op.Action)) return WebAnswer.Fail(400, "request is not an op");
            lock (gate)
            {
                switch (op.Action)
                {
                    case "Application_Check": return WebAnswer.OkJson(new { Online = true, MinimumVersion = MinimumVersion });
                    case "User_Create": return UserCreate(op);
                    case "User_Login": return UserLogin(op);
                    case "User_Bind": return Authed(op, UserBind);
                    case "User_Unbind": return Authed(op, UserUnbind);
                    case "User_Logout": return Authed(op, UserLogout);
                    case "Container_Get_Version": return Authed(op, ContainerGetVersion);
                    case "Container_Get_Versions": return Authed(op, ContainerGetVersions);
                    case "Container_Load": return Authed(op, ContainerLoad);
                    case "Container_Save": return Authed(op, ContainerSave);
                    case "Container_Delete": return Authed(op, ContainerDelete);
                    case "Localization_Get_App_Languages": return Authed(op, o => WebAnswer.OkJson(localization.Languages()));
                    case "Localization_Get_App_Strings": return Authed(op, LocalizationGetStrings);
                    case "Report_Submit": return Authed(op, ReportSubmit);
                    case "Transaction_Validate": return Authed(op, TransactionValidate);
                    default: return WebAnswer.Fail(404, "unknown action");
                }
            }
        }

        static T Read<T>(string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try { return JsonConvert.DeserializeObject<T>(json); }
            catch (JsonException) { return null; }
        }

        WebAnswer Authed(OpModel op, Func<OpModel, WebAnswer> handler)
        {
            if (string.IsNullOrEmpty(op.Token) || !sessions.TryGetValue(op.Token, out string owner) || owner != op.UserId || !users.ContainsKey(owner))
                return WebAnswer.Fail(401, "bad session");
            return handler(op);
        }

        // ---- accounts ----

        static string Key(int method, string id) => method == MethodEmail ? id.Trim().ToLowerInvariant() : id;

        static bool LooksLikeEmail(string id)
        {
            int at = id.IndexOf('@');
            return at > 0 && at == id.LastIndexOf('@') && id.IndexOf('.', at) > at + 1 && !id.EndsWith(".") && !id.Any(char.IsWhiteSpace);
        }

        /// <summary>Checks the credentials a new binding would get; null when they are fine.</summary>
        static WebAnswer? CheckNewCredentials(AuthenticationModel auth, int emailFailure)
        {
            if (auth == null || string.IsNullOrEmpty(auth.Id)) return WebAnswer.Fail(400, "no credentials");
            if (auth.Method == MethodEmail)
            {
                if (!LooksLikeEmail(auth.Id.Trim())) return WebAnswer.Fail(emailFailure, "invalid email");
                if (string.IsNullOrEmpty(auth.Token)) return WebAnswer.Fail(401, "password required");
            }
            return null;
        }

        string NewSession(User user)
        {
            if (sessions.Count >= MaxSessions) sessions.Remove(sessions.Keys.First());
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = user.Id;
            return token;
        }

        SessionModel SessionFor(User user, int method, bool isNew) => new SessionModel
        {
            Id = user.Id,
            SessionToken = NewSession(user),
            Bindings = user.Bindings.Keys.OrderBy(m => m).ToList(),
            AuthenticationMethod = method,
            IsNewAccount = isNew
        };

        WebAnswer UserCreate(OpModel op)
        {
            AuthenticationModel auth = Read<CreateUserModel>(op.Data)?.AuthenticationInfo;
            WebAnswer? refused = CheckNewCredentials(auth, 417);
            if (refused != null) return refused.Value;
            var key = (auth.Method, Key(auth.Method, auth.Id));
            if (byBinding.ContainsKey(key)) return WebAnswer.Fail(417, auth.Method == MethodEmail ? "email taken" : "user exists");
            if (users.Count >= MaxUsers) return WebAnswer.Fail(500, "user store full");

            var user = new User { Id = (nextUserId++).ToString() };
            user.Bindings[auth.Method] = (key.Item2, auth.Method == MethodEmail ? auth.Token : null);
            users[user.Id] = user;
            byBinding[key] = user;
            return WebAnswer.OkJson(SessionFor(user, auth.Method, true));
        }

        WebAnswer UserLogin(OpModel op)
        {
            AuthenticationModel auth = Read<AuthenticationModel>(op.Data);
            if (auth == null || string.IsNullOrEmpty(auth.Id)) return WebAnswer.Fail(400, "no credentials");
            if (!byBinding.TryGetValue((auth.Method, Key(auth.Method, auth.Id)), out User user))
                return WebAnswer.Fail(417, auth.Method == MethodEmail ? "unknown email" : "unknown user");
            if (auth.Method == MethodEmail && user.Bindings[auth.Method].Secret != auth.Token)
                return WebAnswer.Fail(401, "wrong password");
            return WebAnswer.OkJson(SessionFor(user, auth.Method, false));
        }

        WebAnswer UserBind(OpModel op)
        {
            AuthenticationModel auth = Read<AuthenticationModel>(op.Data);
            WebAnswer? refused = CheckNewCredentials(auth, 400);
            if (refused != null) return refused.Value;
            User user = users[op.UserId];
            var key = (auth.Method, Key(auth.Method, auth.Id));
            if (byBinding.ContainsKey(key) || user.Bindings.ContainsKey(auth.Method)) return WebAnswer.Fail(417, "binding exists");
            user.Bindings[auth.Method] = (key.Item2, auth.Method == MethodEmail ? auth.Token : null);
            byBinding[key] = user;
            return WebAnswer.Ok("bound");
        }

        WebAnswer UserUnbind(OpModel op)
        {
            AuthenticationModel auth = Read<AuthenticationModel>(op.Data);
            if (auth == null) return WebAnswer.Fail(400, "no method");
            User user = users[op.UserId];
            if (!user.Bindings.TryGetValue(auth.Method, out var binding)) return WebAnswer.Fail(417, "no such binding");
            user.Bindings.Remove(auth.Method);
            byBinding.Remove((auth.Method, binding.Id));
            return WebAnswer.Ok("unbound");
        }

        WebAnswer UserLogout(OpModel op)
        {
            sessions.Remove(op.Token);
            return WebAnswer.Ok("logged out");
        }

        // ---- containers (per application, per user; user "0" holds public metadata) ----

        void Store(string app, string userId, string name, string json)
        {
            var key = (app ?? "", userId ?? "", name ?? "");
            containers.TryGetValue(key, out StoredContainer old);
            int version = (old?.Version ?? 0) + 1;
            // The saved objects carry their own Version (the client bumps it before saving);
            // that number is the container's version when present.
            try
            {
                if (JToken.Parse(json) is JObject obj && obj["Version"] is JValue v && v.Type == JTokenType.Integer)
                    version = (int)v;
            }
            catch (JsonException) { }
            containers[key] = new StoredContainer { Data = json, Version = version };
        }

        WebAnswer ContainerGetVersion(OpModel op)
        {
            ContainerModel request = Read<ContainerModel>(op.Data);
            if (request == null || string.IsNullOrEmpty(request.Name)) return WebAnswer.Fail(400, "no container name");
            string userId = string.IsNullOrEmpty(request.UserId) ? op.UserId : request.UserId;
            return WebAnswer.Ok(containers.TryGetValue((op.ApplicationId ?? "", userId, request.Name), out var c) ? c.Version.ToString() : "-1");
        }

        WebAnswer ContainerGetVersions(OpModel op)
        {
            List<ContainerModel> request = Read<List<ContainerModel>>(op.Data);
            if (request == null) return WebAnswer.Fail(400, "no container list");
            var answer = new List<ContainerModel>();
            foreach (ContainerModel item in request)
            {
                if (item == null) continue;
                string userId = string.IsNullOrEmpty(item.UserId) ? op.UserId : item.UserId;
                containers.TryGetValue((op.ApplicationId ?? "", userId, item.Name ?? ""), out var c);
                answer.Add(new ContainerModel { Name = item.Name, UserId = userId, Version = c?.Version ?? -1 });
            }
            return WebAnswer.OkJson(answer);
        }

        WebAnswer ContainerLoad(OpModel op)
        {
            ContainerModel request = Read<ContainerModel>(op.Data);
            if (request == null || string.IsNullOrEmpty(request.Name)) return WebAnswer.Fail(400, "no container name");
            string userId = string.IsNullOrEmpty(request.UserId) ? op.UserId : request.UserId;
            if (!containers.TryGetValue((op.ApplicationId ?? "", userId, request.Name), out var c)) return WebAnswer.Fail(404, "no such container");
            return WebAnswer.OkJsonText(c.Data);
        }

        WebAnswer ContainerSave(OpModel op)
        {
            ContainerModel request = Read<ContainerModel>(op.Data);
            if (request == null || string.IsNullOrEmpty(request.Name) || request.Data == null) return WebAnswer.Fail(400, "no container");
            var key = (op.ApplicationId ?? "", op.UserId, request.Name);
            if (!containers.ContainsKey(key) && containers.Count >= MaxContainers) return WebAnswer.Fail(500, "container store full");
            Store(op.ApplicationId, op.UserId, request.Name, request.Data);
            return WebAnswer.Ok("saved");
        }

        WebAnswer ContainerDelete(OpModel op)
        {
            if (string.IsNullOrEmpty(op.Data)) return WebAnswer.Fail(400, "no container name");
            return containers.Remove((op.ApplicationId ?? "", op.UserId, op.Data)) ? WebAnswer.Ok("deleted") : WebAnswer.Fail(404, "no such container");
        }

        // ---- localization, reports, transactions ----

        WebAnswer LocalizationGetStrings(OpModel op)
        {
            AppStringsRequestModel request = Read<AppStringsRequestModel>(op.Data);
            if (request == null) return WebAnswer.Fail(400, "no language");
            LocalizedAppStringsModel strings = localization.Strings(request.LanguageId);
            return strings == null ? WebAnswer.Fail(404, "no such language") : WebAnswer.OkJson(strings);
        }

        WebAnswer ReportSubmit(OpModel op)
        {
            ReportModel report = Read<ReportModel>(op.Data);
            if (report == null) return WebAnswer.Fail(400, "no report");
            if (reports.Count >= MaxKept) reports.RemoveAt(0);
            reports.Add(new KeptReport { UserId = op.UserId, ApplicationId = op.ApplicationId, Report = report });
            return WebAnswer.Ok("received");
        }

        WebAnswer TransactionValidate(OpModel op)
        {
            if (!AllowTransactions) return WebAnswer.Fail(401, "transactions refused");
            TransactionModel transaction = Read<TransactionModel>(op.Data);
            if (transaction == null) return WebAnswer.Fail(400, "no transaction");
            if (transactions.Count >= MaxKept) transactions.RemoveAt(0);
            transactions.Add(new KeptTransaction { UserId = op.UserId, ApplicationId = op.ApplicationId, Transaction = transaction });
            return WebAnswer.Ok("valid");
        }
    }
}
