using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Norvelia.Core.Client.Utilities.Web
{
    /// <summary>
    /// The HTTP side of Manager.SendWebOp: posts one JSON body to one address and reports
    /// (success, text) on a worker thread. Success text is the answer body; failure text starts
    /// with the status code: "&lt;code&gt; &lt;reason&gt;: &lt;body&gt;", or "0 ..." when no answer came.
    /// </summary>
    public static class WebOpClient
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        public static void Post(string address, string json, Action<bool, string> completed)
        {
            Task.Run(async () =>
            {
                bool success;
                string text;
                try
                {
                    using (StringContent content = new StringContent(json ?? "null", Encoding.UTF8, "application/json"))
                    using (HttpResponseMessage response = await http.PostAsync(address, content).ConfigureAwait(false))
                    {
                        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        success = response.IsSuccessStatusCode;
                        text = success ? body : string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, body);
                    }
                }
                catch (Exception e)
                {
                    // No address or port in the text: callers look for "500", "417" and "401" in it.
                    success = false;
                    text = e is TaskCanceledException ? "0 No Response: timed out" : "0 No Response: the server could not be reached";
                }
                completed(success, text);
            });
        }
    }
}
