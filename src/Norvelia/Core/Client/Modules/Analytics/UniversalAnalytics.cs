/*
 * Posts Google Analytics Measurement Protocol hits built from small key maps. LogEvent and
 * LogTransaction build the hit fields, and Send adds the shared fields and queues the post.
 * Initialize must run first, since it stores the ids and reads the collect address from the
 * Settings/Analytics asset. Until then, or whenever the asset or its address is missing, Send
 * drops every hit. Each post is chained onto the previous one under a lock, so hits go out one at
 * a time in the order sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Norvelia.Core.Client.Modules.Analytics.Google
{
    /// <summary>
    /// Minimal Google Analytics (Measurement Protocol v1) sender: each hit is a form-encoded POST to
    /// the collect address from the AnalyticsSettings asset (GoogleCollectAddress). Hits are sent in
    /// order on a background task; failures are only logged.
    /// </summary>
    public static class UniversalAnalytics
    {
        static readonly HttpClient http = new HttpClient();
        static readonly object sendLock = new object();
        static Task last = Task.CompletedTask;
        static string trackingId, appName, appVersion, collectAddress, clientId;

        public static string userId { get; set; }
        public static bool logToConsole { get; set; }

        public static void Initialize(string trackingId, string appName, string appVersion)
        {
            UniversalAnalytics.trackingId = trackingId;
            UniversalAnalytics.appName = appName;
            UniversalAnalytics.appVersion = appVersion;
            var settings = Resources.Load("Settings/" + "Analytics", typeof(AnalyticsSettings)) as AnalyticsSettings;
            collectAddress = settings != null ? settings.GoogleCollectAddress : null;
            // The device identifier becomes the client id sent with every hit.
            clientId = SystemInfo.deviceUniqueIdentifier;
        }

        public static void LogEvent(string category, string action, string label, int value)
        {
            Send(new Dictionary<string, string> {
                { "t", "event" }, { "ec", category }, { "ea", action }, { "el", label },
                { "ev", value.ToString(CultureInfo.InvariantCulture) } });
        }

        public static void LogTransaction(string transactionId, string affiliation, string sku, string name, string category, float price, string currency)
        {
            // Invariant culture means 1.99 is sent as "1.99" even on a locale that writes decimals
            // with a comma.
            string amount = price.ToString(CultureInfo.InvariantCulture);
            Send(new Dictionary<string, string> {
                { "t", "transaction" }, { "ti", transactionId }, { "ta", affiliation }, { "tr", amount }, { "cu", currency } });
            // The item hit repeats the transaction id, tying it to the transaction hit queued just
            // before it.
            Send(new Dictionary<string, string> {
                { "t", "item" }, { "ti", transactionId }, { "in", name }, { "ic", sku }, { "iv", category },
                { "ip", amount }, { "iq", "1" }, { "cu", currency } });
        }

        static void Send(Dictionary<string, string> hit)
        {
            if (string.IsNullOrEmpty(collectAddress)) { return; }

            var fields = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("v", "1"),
                new KeyValuePair<string, string>("tid", trackingId ?? string.Empty),
                new KeyValuePair<string, string>("cid", clientId ?? string.Empty),
                new KeyValuePair<string, string>("an", appName ?? string.Empty),
                new KeyValuePair<string, string>("av", appVersion ?? string.Empty) };
            // uid is added only when a user id has been set.
            if (!string.IsNullOrEmpty(userId)) { fields.Add(new KeyValuePair<string, string>("uid", userId)); }
            // Null hit values are replaced with empty strings before encoding, so every field goes
            // out with a value.
            foreach (var field in hit) { fields.Add(new KeyValuePair<string, string>(field.Key, field.Value ?? string.Empty)); }

            var body = new FormUrlEncodedContent(fields);
            // The address and log flag are copied now, so later changes to them do not affect hits
            // already queued.
            string address = collectAddress;
            bool log = logToConsole;
            lock (sendLock)
            {
                // ContinueWith runs after the previous task whether it succeeded or failed. The
                // lock stops two callers from chaining onto the same task, which would let their
                // posts run side by side.
                last = last.ContinueWith(_ =>
                {
                    try
                    {
                        // The body is read to a string only for the log line; the same content
                        // object is then posted.
                        string text = body.ReadAsStringAsync().Result;
                        // Blocking on Result happens inside the background continuation, so the
                        // caller's thread never waits for the network.
                        var response = http.PostAsync(address, body).Result;
                        if (log) { Debug.LogFormat("UniversalAnalytics hit [{0}] -> {1}", text, (int)response.StatusCode); }
                    }
                    catch (Exception e)
                    {
                        // A failure only logs a warning, and since the continuation still ends
                        // normally, the next queued hit runs as usual.
                        Debug.LogWarningFormat("UniversalAnalytics hit failed: {0}", e.Message);
                    }
                });
            }
        }
    }
}
