// Stand-in for the engine's UnityEngine.WWW: fetches a URL at once, in the constructor. Plain file paths and file://
// URLs are read from disk; http(s) URLs are fetched with the framework's HTTP client (a GET, or a POST with the form's
// data). isDone is true as soon as the object exists; yielding it in a coroutine waits no frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Every request here has a fixed 30-second timeout. Unity's WWW has no timeout setting of
        /// its own.
        /// </summary>
        private static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private byte[] m_Bytes = new byte[0];

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            try { fetch(postData, headers); }
            catch (Exception e) { error = e.Message; }
            isDone = true;
        }

        public string url { get; }
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;

        /// <summary>Null when the fetch succeeded, else what went wrong.</summary>
        public string error { get; private set; }

        public Dictionary<string, string> responseHeaders { get; }

        public byte[] bytes => m_Bytes;

        /// <summary>The body as UTF-8 text (a leading byte-order mark is dropped).</summary>
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override bool keepWaiting => !isDone;

        public void Dispose() { }

        private void fetch(byte[] postData, Dictionary<string, string> headers)
        {
            string u = url ?? "";
            if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                fetchHttp(u, postData, headers);
                return;
            }

            string path;
            if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = u.Substring("file://".Length);
                if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
            }
            else if (u.Contains("://") || u.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) { error = "Unsupported URL"; return; }
            else path = u;

            if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
                return;
            }
            m_Bytes = File.ReadAllBytes(path);
        }

        private void fetchHttp(string u, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, u);
            string contentType = null;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
            }

            using (HttpResponseMessage response = s_Http.Send(request))
            {
                responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                using (Stream s = response.Content.ReadAsStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    m_Bytes = ms.ToArray();
                }
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }
    }
}
