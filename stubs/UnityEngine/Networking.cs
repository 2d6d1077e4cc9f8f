// Stands in for UnityEngine.Networking (UnityWebRequest, DownloadHandlerBuffer, UploadHandlerRaw): requests are sent
// for real through HttpClient on a worker thread; the caller polls isDone (or yields the operation) on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            get
            {
                if (received == null)
                {
                    return null;
                }
                // The body is always decoded as UTF-8, whatever charset the response's
                // Content-Type names; Unity takes the charset from that header when one is given.
                string s = System.Text.Encoding.UTF8.GetString(received);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] payload;

        public byte[] data
        {
            get { return payload; }
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    // Done when the request is; yielding it from a coroutine waits for the answer.
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish()
        {
            isDone = true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        // The client requests go through; the host may give one of its own (e.g. one that answers from local files).
        public static HttpClient client { get; set; } = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation operation;
        volatile bool done;
        volatile bool aborted;
        long received;
        long expected = -1;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        // Seconds; 0 means no limit.
        public int timeout { get; set; }

        public bool isDone
        {
            get { return done; }
        }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public ulong downloadedBytes
        {
            get { return (ulong)Interlocked.Read(ref received); }
        }

        public float downloadProgress
        {
            get
            {
                if (done)
                {
                    return 1f;
                }
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent");
            }
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            CancellationToken token = cancel.Token;
            Task.Run(() => Run(token));
            return operation;
        }

        async Task Run(CancellationToken token)
        {
            try
            {
                // As in Unity, an address with no scheme is taken as http.
                using (var request = new HttpRequestMessage(new HttpMethod(method), url.Contains("://") ? url : "http://" + url))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data);
                    }
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        responseCode = (long)response.StatusCode;
                        Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                        var body = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                        {
                            var buffer = new byte[16384];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                            {
                                body.Write(buffer, 0, n);
                                Interlocked.Add(ref received, n);
                            }
                        }
                        if (downloadHandler != null)
                        {
                            downloadHandler.received = body.ToArray();
                        }
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            done = true;
            operation.Finish();
        }

        public void Abort()
        {
            if (cancel != null && !done)
            {
                aborted = true;
                cancel.Cancel();
            }
        }

        public void Dispose()
        {
            Abort();
        }
    }
}
