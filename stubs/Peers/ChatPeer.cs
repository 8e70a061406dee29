// Stand-in for the chat-completions endpoint that OpenAIClient posts to (see Program.cs): HTTP on
// 127.0.0.1, POST /v1/chat/completions. A request with a bearer key is answered in the chat-completions
// shape (id, created, model, choices[0].message) with a reply computed from the request: the last user
// message's text and the number of messages sent. A request without a key is refused with 401 and an
// error object, as the real endpoint does. Every request body received is kept in Requests.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Peers
{
    public partial class ChatPeer : IDisposable
    {
        /// <summary>The HTTP port (0 in the constructor: a free one is picked).</summary>
        public int Port;
        /// <summary>The bodies of the requests received, oldest first.</summary>
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        /// <summary>
        /// A background loop serves this local HTTP listener one request at a time, checking each
        /// request in order (method and path, bearer key, JSON body, messages), answering with JSON
        /// and closing the response afterwards, even when answering fails.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private int served;

        public ChatPeer(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The address to put into OpenAIClient's apiUrl.</summary>
        public string Url => "http://127.0.0.1:" + Port + "/v1/chat/completions";

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("chat: " + e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Requests.Enqueue(body);

            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/v1/chat/completions")
            {
                Send(context.Response, 404, Error("Unknown request " + request.HttpMethod + " " + request.Url.AbsolutePath, "invalid_request_error"));
                return;
            }
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Substring(7).Trim().Length == 0)
            {
                Send(context.Response, 401, Error("You didn't provide an API key.", "invalid_request_error"));
                return;
            }

            JsonNode post;
            try
            {
                post = JsonNode.Parse(body);
            }
            catch (JsonException e)
            {
                Send(context.Response, 400, Error("The request body is not valid JSON: " + e.Message, "invalid_request_error"));
                return;
            }
            JsonArray messages = post?["messages"] as JsonArray;
            if (messages == null || messages.Count == 0)
            {
                Send(context.Response, 400, Error("'messages' is required.", "invalid_request_error"));
                return;
            }
            string lastUser = "";
            foreach (JsonNode message in messages)
            {
                if ((string)message?["role"] == "user")
                {
                    lastUser = (string)message["content"] ?? "";
                }
            }
            string model = (string)post["model"] ?? "";
            // Ids count up from chatcmpl-1 for each peer, whereas the real endpoint gives opaque
            // ids.
            int n = System.Threading.Interlocked.Increment(ref served);

            // The reply has no usage block and always a single choice, whereas the real endpoint
            // reports token usage and returns n choices when the request asks for them.
            JsonObject reply = new JsonObject
            {
                ["id"] = "chatcmpl-" + n,
                ["object"] = "chat.completion",
                ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["model"] = model,
                ["choices"] = new JsonArray
                {
                    new JsonObject
                    {
                        ["index"] = 0,
                        ["message"] = new JsonObject
                        {
                            ["role"] = "assistant",
                            ["content"] = "Reply to: " + lastUser + " (" + messages.Count + " messages)",
                        },
                        ["finish_reason"] = "stop",
                    },
                },
            };
            Send(context.Response, 200, reply);
        }

        private static JsonObject Error(string message, string type)
        {
            return new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = type } };
        }

        private static void Send(HttpListenerResponse response, int status, JsonNode json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToJsonString());
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
