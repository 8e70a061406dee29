// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (engine not available here).
// SendWebRequest hands the request on to HttpClient on a worker thread; the returned
// operation turns isDone when the response (or failure) is in, with result, error
// and the body in downloadHandler set before that.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unlike Unity's UnityWebRequest.Result, this enum has no DataProcessingError, so a
        /// failure in the download handler's processing has no result of its own here.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UnityWebRequestAsyncOperation operation;
        private CancellationTokenSource cancel;
        private volatile bool aborted;
        private volatile string m_Error;
        private volatile int m_Result;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Seconds before the request is given up; 0 means no limit.</summary>
        public int timeout { get; set; }

        public Result result
        {
            get { return (Result)m_Result; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            operation = new UnityWebRequestAsyncOperation(this);
            m_Result = (int)Result.InProgress;
            cancel = new CancellationTokenSource();
            if (timeout > 0)
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = cancel.Token;
            Task.Run(() => Send(token));
            return operation;
        }

        public void Abort()
        {
            if (operation == null || operation.isDone)
                return;
            aborted = true;
            cancel.Cancel();
        }

        public void Dispose()
        {
            // Dispose here only aborts a request that is still in flight. Unity's Dispose also
            // releases the request's native resources and, by default, disposes the upload and
            // download handlers.
            Abort();
        }

        private async Task Send(CancellationToken token)
        {
            Result outcome;
            string failure = null;
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (uploadHandler != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                        if (!string.IsNullOrEmpty(uploadHandler.contentType))
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content == null)
                                continue; // no body: nothing for a content header to describe
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    using (HttpResponseMessage response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        long? length = response.Content.Headers.ContentLength;
                        var body = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync(token))
                        {
                            var buffer = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                            {
                                body.Write(buffer, 0, read);
                                if (length > 0)
                                    operation.progress = Math.Min(0.99f, (float)body.Length / length.Value);
                            }
                        }
                        downloadHandler?.ReceiveData(body.ToArray());

                        int code = (int)response.StatusCode;
                        if (code >= 400)
                        {
                            outcome = Result.ProtocolError;
                            failure = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                        else
                        {
                            outcome = Result.Success;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                failure = aborted ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                failure = e.Message;
            }
            m_Error = failure;
            m_Result = (int)outcome;
            operation.SetDone();
        }
    }
}
