// Stand-in for UnityEngine.WWW / WWWForm (engine not available here): real HTTP through HttpClient; the request is
// finished by the time the coroutine that yields it resumes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] body = new byte[0];
        string err;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = Fetch(url, postData, headers ?? new Dictionary<string, string>());
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    else
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
        }

        internal void WaitDone() { try { task.Wait(); } catch (AggregateException) { } }

        /// <summary>
        /// Reading error, bytes or text blocks the calling thread until the request ends; Unity's
        /// WWW does not wait.
        /// </summary>
        public string error { get { WaitDone(); return err; } }
        public byte[] bytes { get { WaitDone(); return body; } }
        public string text { get { WaitDone(); return Encoding.UTF8.GetString(body); } }
        /// <summary>
        /// Does nothing, so a request in flight runs on, whereas Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
