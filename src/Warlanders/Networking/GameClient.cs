/*
 * Sends the game's HTTP GET and POST requests on thread-pool threads and reads local paths
 * straight from disk on the calling thread. Either way, the Response is queued to
 * GameClientDispatcher and runs in a later Update. The HttpClient and the credentials are static,
 * so every instance shares them. The cancel source and the progress counters belong to one
 * instance. Each send captures the cancel source that is current at that moment, and
 * GameClientDispatcher.ensure runs first, so a send must start on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Warlanders.Networking
{
    // HTTP requests of the game (GET/POST with headers) with the framework's HttpClient; file paths and file:// URLs are
    // read from disk. The callback always gets its Response on the engine's main thread, in a later frame
    // (GameClientDispatcher); a canceled request calls nothing back.
    // The player's credentials (uid + token) are shared by every GameClient, kept in PlayerPrefs and sent as the headers
    // X-Player-Id and X-Token.
    public class GameClient
    {
        public const String HEADER_PLAYER_ID = "X-Player-Id";
        public const String HEADER_TOKEN = "X-Token";
        public const String JSON_CONTENT_TYPE = "application/json";

        private const String PREFS_UID = "CREDENTIALS_UID";
        private const String PREFS_TOKEN = "CREDENTIALS_TOKEN";
        private const int TIMEOUT_SEC = 30;
        private const int READ_BUFFER = 16384;

        /// <summary>
        /// One client serves every request. Its timeout is infinite so that the 30-second limit
        /// comes only from the linked token in sendAsync, where it can be told apart from cancel().
        /// </summary>
        private static readonly HttpClient http = createHttpClient();

        /// <summary>
        /// These are cached after the first PlayerPrefs read. setCredentials marks them loaded, so
        /// a later loadCredentials never overwrites values that were just set.
        /// </summary>
        private static String uid;
        private static String token;
        private static bool credentialsLoaded;

        /// <summary>
        /// This is swapped for a new source on each cancel(). Requests that started earlier hold
        /// the old one, and requests that start later are unaffected.
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();
        /// <summary>
        /// These are reset by every send and written from worker threads, hence the Interlocked
        /// calls. requestsRunning counts both file and HTTP requests in flight.
        /// </summary>
        private long bytesRead;
        private long bytesTotal;
        private int requestsRunning;
        private bool started;

        //---------------------------------------------------------------------------------------------
        // Credentials
        //---------------------------------------------------------------------------------------------

        // Headers of every request: the credentials once known. A fresh copy each time.
        public Dictionary<String, String> headers
        {
            get
            {
                loadCredentials();
                Dictionary<String, String> h = new Dictionary<String, String>();
                if (!String.IsNullOrEmpty(uid))
                {
                    h[HEADER_PLAYER_ID] = uid;
                }
                if (!String.IsNullOrEmpty(token))
                {
                    h[HEADER_TOKEN] = token;
                }
                return h;
            }
        }

        /// <summary>
        /// The token comes first, then the uid. Null becomes "". The values are written to
        /// PlayerPrefs and saved at once.
        /// </summary>
        public void setCredentials(String token, String uid)
        {
            GameClient.token = token ?? String.Empty;
            GameClient.uid = uid ?? String.Empty;
            credentialsLoaded = true;
            PlayerPrefs.SetString(PREFS_TOKEN, GameClient.token);
            PlayerPrefs.SetString(PREFS_UID, GameClient.uid);
            PlayerPrefs.Save();
        }

        // The player id of the credentials ("" when there are none)
        public String getID()
        {
            loadCredentials();
            return uid;
        }

        public String getToken()
        {
            loadCredentials();
            return token;
        }

        public bool hasCredentials()
        {
            loadCredentials();
            return !String.IsNullOrEmpty(uid) && !String.IsNullOrEmpty(token);
        }

        private static void loadCredentials()
        {
            if (!credentialsLoaded)
            {
                token = PlayerPrefs.GetString(PREFS_TOKEN, String.Empty);
                uid = PlayerPrefs.GetString(PREFS_UID, String.Empty);
                credentialsLoaded = true;
            }
        }

        //---------------------------------------------------------------------------------------------
        // Requests
        //---------------------------------------------------------------------------------------------

        // headers == null sends the credentials' headers
        public void GET(String url, Dictionary<String, String> headers, Action<Response> onComplete)
        {
            // A null body attaches no content, so a GET carries no Content-Type.
            send(HttpMethod.Get, url, headers, null, onComplete);
        }

        // The body is sent as JSON unless the headers name another Content-Type
        public void POST(String url, Dictionary<String, String> headers, String body, Action<Response> onComplete)
        {
            // A null body becomes "", so a POST always has content and a Content-Type.
            send(HttpMethod.Post, url, headers, body ?? String.Empty, onComplete);
        }

        // Drops the answers of the requests still running: their callbacks are not called
        public void cancel()
        {
            // The swap comes before Cancel so that a send made from a callback during the cancel
            // cannot pick up the old, canceled source. Cancel also fires the linked timeout
            // tokens, which aborts transfers in flight.
            CancellationTokenSource old = cancelSource;
            cancelSource = new CancellationTokenSource();
            old.Cancel();
        }

        // 0..1 of the answer read (1 once every request of this client has finished)
        public float getProgress()
        {
            if (!started)
            {
                return 0f;
            }
            // This is an atomic read of the counter: it compares with 0 and writes 0 only when it
            // is already 0.
            if (Interlocked.CompareExchange(ref requestsRunning, 0, 0) == 0)
            {
                return 1f;
            }
            long total = Interlocked.Read(ref bytesTotal);
            // Without a Content-Length, total stays 0 and progress reads 0 until the last request
            // ends. With 8192 of 16384 bytes read, progress is 0.5.
            if (total <= 0)
            {
                return 0f;
            }
            return Mathf.Clamp01((float)Interlocked.Read(ref bytesRead) / total);
        }

        //---------------------------------------------------------------------------------------------

        private void send(HttpMethod method, String url, Dictionary<String, String> requestHeaders, String body, Action<Response> onComplete)
        {
            // This creates the dispatcher through FindObjectOfType or AddComponent, so it must run
            // before anything is posted, on the main thread.
            GameClientDispatcher.ensure();
            started = true;
            Interlocked.Exchange(ref bytesRead, 0);
            Interlocked.Exchange(ref bytesTotal, 0);
            CancellationTokenSource userCancel = cancelSource;

            // Files are read synchronously here, yet still delivered through the dispatcher in a
            // later frame.
            if (isFilePath(url))
            {
                Interlocked.Increment(ref requestsRunning);
                Response fileResponse = readFile(url);
                Interlocked.Decrement(ref requestsRunning);
                deliver(fileResponse, onComplete, userCancel);
                return;
            }

            // Only null falls back to the credential headers. An empty dictionary sends no
            // X-Player-Id or X-Token.
            if (requestHeaders == null)
            {
                requestHeaders = headers;
            }

            Interlocked.Increment(ref requestsRunning);
            sendAsync(method, url, requestHeaders, body, onComplete, userCancel);
        }

        private async void sendAsync(HttpMethod method, String url, Dictionary<String, String> requestHeaders, String body,
            Action<Response> onComplete, CancellationTokenSource userCancel)
        {
            Response response;
            // The linked token fires on either cancel() or 30 seconds, whichever comes first.
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(userCancel.Token))
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(TIMEOUT_SEC));
                try
                {
                    // Task.Run moves the whole request, including header and body building, off
                    // the calling thread.
                    response = await Task.Run(() => request(method, url, requestHeaders, body, timeout.Token));
                }
                catch (OperationCanceledException e)
                {
                    // Timed out (a request canceled by cancel() is not delivered at all)
                    response = failed(HttpStatusCode.RequestTimeout, new TimeoutException("Request timed out: " + method + " " + url, e));
                }
                catch (Exception e)
                {
                    // No answer arrived (connection refused, reset, bad address...)
                    response = failed(HttpStatusCode.ExpectationFailed, e);
                }
            }
            // The count drops before the cancel check, so getProgress still reaches 1 for canceled
            // requests.
            Interlocked.Decrement(ref requestsRunning);

            // A cancel() during the transfer also lands in the timeout catch above. This check
            // discards that response.
            if (userCancel.IsCancellationRequested)
            {
                return;
            }
            if (!response.Succeeded)
            {
                Warlanders.Networking.Logger.Logger.Debug(String.Format("{0} {1} -> {2} {3}", method, url,
                    (int)response.Metadata.StatusCode, response.Exception != null ? response.Exception.Message : String.Empty));
            }
            // deliver checks the source again when the callback runs, which covers a cancel() made
            // between now and the next frame.
            deliver(response, onComplete, userCancel);
        }

        private async Task<Response> request(HttpMethod method, String url, Dictionary<String, String> requestHeaders, String body,
            CancellationToken cancelToken)
        {
            using (HttpRequestMessage req = new HttpRequestMessage(method, url))
            {
                // Content-Type belongs to the content's headers, not the request's, so it is held
                // aside and applied to the body. It defaults to JSON, and the last matching header
                // wins.
                String contentType = JSON_CONTENT_TYPE;
                foreach (KeyValuePair<String, String> h in requestHeaders)
                {
                    if (String.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = h.Value;
                    }
                    else
                    {
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                // JSON is always asked for, appended after any Accept value the caller gave.
                req.Headers.TryAddWithoutValidation("Accept", JSON_CONTENT_TYPE);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(body));
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }

                // ResponseHeadersRead returns as soon as the headers arrive, so the body can be
                // streamed and counted below for getProgress.
                using (HttpResponseMessage res = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancelToken))
                {
                    // A response without Content-Length (for example, a chunked one) leaves the
                    // total at 0.
                    long? length = res.Content.Headers.ContentLength;
                    Interlocked.Exchange(ref bytesTotal, length.HasValue ? length.Value : 0);

                    MemoryStream data = new MemoryStream();
                    using (Stream stream = await res.Content.ReadAsStreamAsync(cancelToken))
                    {
                        byte[] buffer = new byte[READ_BUFFER];
                        int n;
                        // Each read returns up to 16384 bytes and adds its count to bytesRead, so
                        // the progress advances chunk by chunk until a read returns 0.
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancelToken)) > 0)
                        {
                            data.Write(buffer, 0, n);
                            Interlocked.Add(ref bytesRead, n);
                        }
                    }

                    // MediaType drops any parameters: "application/json; charset=utf-8" gives
                    // "application/json".
                    String resContentType = res.Content.Headers.ContentType != null ? res.Content.Headers.ContentType.MediaType : null;
                    Response response = new Response()
                    {
                        Result = Encoding.UTF8.GetString(data.ToArray()),
                        Metadata = new HttpMetadata()
                        {
                            StatusCode = res.StatusCode,
                            ContentType = resContentType
                        },
                        Succeeded = res.IsSuccessStatusCode
                    };
                    // A non-2xx answer keeps its body in Result and also carries an exception
                    // naming the status, reason, method and URL.
                    if (!response.Succeeded)
                    {
                        response.Exception = new WebException(String.Format("HTTP {0} {1}: {2} {3}", (int)res.StatusCode, res.ReasonPhrase, method, url));
                    }
                    return response;
                }
            }
        }

        private static bool isFilePath(String url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return url.IndexOf("://", StringComparison.Ordinal) < 0;
        }

        private Response readFile(String url)
        {
            String path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("file://".Length);
            }
            try
            {
                byte[] bytes = File.ReadAllBytes(path);
                // Both counters are set to the full length, so the progress of a finished file
                // read is 1.
                Interlocked.Exchange(ref bytesTotal, bytes.Length);
                Interlocked.Exchange(ref bytesRead, bytes.Length);
                return new Response()
                {
                    Result = Encoding.UTF8.GetString(bytes),
                    Metadata = new HttpMetadata()
                    {
                        StatusCode = HttpStatusCode.OK,
                        ContentType = path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? JSON_CONTENT_TYPE : "text/plain"
                    },
                    Succeeded = true
                };
            }
            catch (FileNotFoundException e)
            {
                // File errors map to HTTP-like statuses: a missing file or folder gives 404,
                // denied access gives 403, and any other error gives 400.
                return failed(HttpStatusCode.NotFound, e);
            }
            catch (DirectoryNotFoundException e)
            {
                return failed(HttpStatusCode.NotFound, e);
            }
            catch (UnauthorizedAccessException e)
            {
                return failed(HttpStatusCode.Forbidden, e);
            }
            catch (Exception e)
            {
                return failed(HttpStatusCode.BadRequest, e);
            }
        }

        /// <summary>
        /// Result is "" rather than null, and ContentType stays null.
        /// </summary>
        private static Response failed(HttpStatusCode status, Exception e)
        {
            return new Response()
            {
                Result = String.Empty,
                Metadata = new HttpMetadata()
                {
                    StatusCode = status
                },
                Succeeded = false,
                Exception = e
            };
        }

        /// <summary>
        /// With a null callback, nothing is queued.
        /// </summary>
        private static void deliver(Response response, Action<Response> onComplete, CancellationTokenSource userCancel)
        {
            if (onComplete == null)
            {
                return;
            }
            // The action runs in the dispatcher's next Update. The second cancel check there drops
            // answers canceled after they were queued.
            GameClientDispatcher.post(() =>
            {
                if (!userCancel.IsCancellationRequested)
                {
                    onComplete(response);
                }
            });
        }

        /// <summary>
        /// The timeout is disabled here because each request carries its own 30-second token.
        /// </summary>
        private static HttpClient createHttpClient()
        {
            HttpClient client = new HttpClient();
            client.Timeout = Timeout.InfiniteTimeSpan;
            return client;
        }
    }
}
