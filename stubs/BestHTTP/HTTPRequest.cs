// Replacement for the BestHTTP asset: HTTPRequest sends real HTTP through one shared HttpClient and
// calls back on the main thread (UnityEngine.Engine.RunOnMainThread). A failed transport gives a null response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Forms;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(20),
            UseProxy = false,
            UseCookies = false
        })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        // Whole request (or, for streamed bodies, until the headers arrive).
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private HTTPFormBase form;
        private CancellationTokenSource cts;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        /// <summary>When set, the body is handed over fragment by fragment instead of being kept in the response.</summary>
        public OnStreamingDataDelegate OnStreamingData;
        public int StreamFragmentSize { get; set; } = 4 * 1024;
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetForm(HTTPFormBase form)
        {
            this.form = form;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            cts = new CancellationTokenSource();
            var token = cts.Token;
            Task.Run(() => RunAsync(token));
            return this;
        }

        private async Task RunAsync(CancellationToken token)
        {
            HTTPResponse response = null;
            try
            {
                cts.CancelAfter(RequestTimeout);
                using (var message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri))
                {
                    if (form != null)
                    {
                        message.Content = form.ToContent();
                    }
                    foreach (var h in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }

                    using (var answer = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        response = new HTTPResponse
                        {
                            StatusCode = (int)answer.StatusCode,
                            Message = answer.ReasonPhrase ?? ""
                        };
                        foreach (var h in answer.Headers) response.AddHeader(h.Key, h.Value);
                        foreach (var h in answer.Content.Headers) response.AddHeader(h.Key, h.Value);

                        using (Stream body = await answer.Content.ReadAsStreamAsync(token))
                        {
                            if (OnStreamingData != null)
                            {
                                // A stream may last as long as the peer sends; only the headers were timed.
                                cts.CancelAfter(System.Threading.Timeout.Infinite);
                                response.IsStreamed = true;
                                while (true)
                                {
                                    var fragment = new byte[Math.Max(1, StreamFragmentSize)];
                                    int length = await body.ReadAsync(fragment, 0, fragment.Length, token);
                                    if (length <= 0)
                                    {
                                        break;
                                    }
                                    var r = response;
                                    UnityEngine.Engine.RunOnMainThread(() =>
                                    {
                                        if (State != HTTPRequestStates.Aborted)
                                        {
                                            OnStreamingData?.Invoke(this, r, fragment, length);
                                        }
                                    });
                                }
                            }
                            else
                            {
                                var ms = new MemoryStream();
                                await body.CopyToAsync(ms, token);
                                response.Data = ms.ToArray();
                            }
                        }
                    }
                }
                if (State != HTTPRequestStates.Aborted)
                {
                    State = HTTPRequestStates.Finished;
                }
            }
            catch (Exception e)
            {
                response = null;
                Exception = e;
                if (State != HTTPRequestStates.Aborted)
                {
                    State = e is OperationCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                }
            }

            Response = response;
            UnityEngine.Engine.RunOnMainThread(() => Callback?.Invoke(this, response));
        }

        private static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                default: return HttpMethod.Get;
            }
        }
    }
}
