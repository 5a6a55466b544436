// Stand-in for the Facebook SDK for Unity (Facebook.Unity): only the sign-in members the SDK's
// FacebookAccount module calls. A plain local sign-in: Init completes at once, and a login always
// succeeds, for a stable user id derived from this machine's device id, with an access token made
// on this machine. Nothing leaves this process.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>The outcome of a Facebook call.</summary>
    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    /// <summary>The outcome of a login.</summary>
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>The signed-in user's token.</summary>
    public class AccessToken
    {
        /// <summary>The token of the current login; null until a login succeeds.</summary>
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public string UserId { get; private set; }

        internal static AccessToken Issue()
        {
            AccessToken token = new AccessToken
            {
                UserId = LocalUserId(),
                TokenString = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
                ExpirationTime = DateTime.UtcNow.AddDays(60)
            };
            CurrentAccessToken = token;
            return token;
        }

        /// <summary>A numeric id, the same on every run on this machine.</summary>
        static string LocalUserId()
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("facebook-user:" + SystemInfo.deviceUniqueIdentifier));
            ulong n = BitConverter.ToUInt64(hash, 0) % 1000000000000000UL;
            return (100000000000000UL + n % 900000000000000UL).ToString();
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Initializes at once and calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>Logs in at once (the permissions are granted) and calls callback with the result.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken token = AccessToken.Issue();
            LoginResult result = new LoginResult(token, permissions);
            if (callback != null) callback(result);
        }

        class LoginResult : ILoginResult
        {
            public LoginResult(AccessToken token, IEnumerable<string> permissions)
            {
                AccessToken = token;
                // The raw answer names the user and the permissions granted, not the token.
                RawResult = string.Format("{{\"user_id\":\"{0}\",\"granted_permissions\":\"{1}\"}}",
                    token.UserId, permissions == null ? "" : string.Join(",", permissions));
            }

            public AccessToken AccessToken { get; private set; }
            public string Error { get { return null; } }
            public string RawResult { get; private set; }
            public bool Cancelled { get { return false; } }
        }
    }
}
