// Replacement for the BestHTTP asset: BestHTTP.WebSocket.WebSocket, a real WebSocket client over
// System.Net.WebSockets.ClientWebSocket whose events are raised on the main thread (UnityEngine.Engine.RunOnMainThread).
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, string reason);

    public enum WebSocketStates
    {
        Connecting,
        Open,
        Closing,
        Closed,
        Unknown
    }

    public class WebSocket
    {
        private ClientWebSocket socket;
        private CancellationTokenSource cts = new CancellationTokenSource();
        private readonly object sendGate = new object();
        private Task sendChain = Task.CompletedTask;
        private bool closedRaised;

        public Uri Uri { get; }
        public WebSocketStates State { get; private set; } = WebSocketStates.Unknown;
        /// <summary>Send keep-alive pings every PingFrequency milliseconds.</summary>
        public bool StartPingThread { get; set; }
        public int PingFrequency { get; set; } = 1000;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            Uri = uri;
        }

        public void Open()
        {
            if (State == WebSocketStates.Connecting || State == WebSocketStates.Open)
            {
                return;
            }
            socket = new ClientWebSocket();
            socket.Options.Proxy = null;
            socket.Options.KeepAliveInterval = StartPingThread ? TimeSpan.FromMilliseconds(Math.Max(100, PingFrequency)) : TimeSpan.Zero;
            cts = new CancellationTokenSource();
            State = WebSocketStates.Connecting;
            closedRaised = false;
            Task.Run(RunAsync);
        }

        public void Send(byte[] buffer)
        {
            if (buffer != null) SendAsync(buffer, WebSocketMessageType.Binary);
        }

        public void Close()
        {
            Close(1000, "Bye!");
        }

        public void Close(ushort code, string message)
        {
            if (socket == null || State == WebSocketStates.Closed || State == WebSocketStates.Closing)
            {
                return;
            }
            if (State == WebSocketStates.Connecting)
            {
                State = WebSocketStates.Closing;
                cts.Cancel();
                return;
            }
            State = WebSocketStates.Closing;
            var s = socket;
            lock (sendGate)
            {
                // Queued behind the pending sends; the receive loop raises OnClosed when the peer answers.
                sendChain = sendChain.ContinueWith(async _ =>
                {
                    try
                    {
                        using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                        {
                            await s.CloseOutputAsync((WebSocketCloseStatus)code, message, timeout.Token);
                        }
                    }
                    catch (Exception)
                    {
                        s.Abort();
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }

        private async Task RunAsync()
        {
            var s = socket;
            try
            {
                await s.ConnectAsync(Uri, cts.Token);
                State = WebSocketStates.Open;
                Post(() => OnOpen?.Invoke(this));

                var buffer = new byte[64 * 1024];
                var message = new MemoryStream();
                while (s.State == System.Net.WebSockets.WebSocketState.Open || s.State == System.Net.WebSockets.WebSocketState.CloseSent)
                {
                    var result = await s.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (s.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                        {
                            await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        }
                        RaiseClosed((ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure), result.CloseStatusDescription ?? "");
                        return;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        Post(() => OnMessage?.Invoke(this, text));
                    }
                    else
                    {
                        Post(() => OnBinary?.Invoke(this, data));
                    }
                }
                RaiseClosed((ushort)(s.CloseStatus ?? WebSocketCloseStatus.NormalClosure), s.CloseStatusDescription ?? "");
            }
            catch (Exception e)
            {
                if (State == WebSocketStates.Closing)
                {
                    RaiseClosed((ushort)WebSocketCloseStatus.NormalClosure, "");
                }
                else
                {
                    State = WebSocketStates.Closed;
                    closedRaised = true;
                    string reason = e.Message;
                    Post(() => OnError?.Invoke(this, reason));
                }
            }
        }

        private void RaiseClosed(ushort code, string text)
        {
            State = WebSocketStates.Closed;
            if (closedRaised) return;
            closedRaised = true;
            Post(() => OnClosed?.Invoke(this, code, text));
        }

        private void SendAsync(byte[] data, WebSocketMessageType type)
        {
            var s = socket;
            if (s == null || State != WebSocketStates.Open)
            {
                return;
            }
            var token = cts.Token;
            lock (sendGate)
            {
                // Chained so that messages leave in the order Send was called.
                sendChain = sendChain.ContinueWith(async _ =>
                {
                    try
                    {
                        await s.SendAsync(new ArraySegment<byte>(data), type, true, token);
                    }
                    catch (Exception e)
                    {
                        string reason = e.Message;
                        Post(() => OnError?.Invoke(this, reason));
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }

        private static void Post(Action action)
        {
            UnityEngine.Engine.RunOnMainThread(action);
        }
    }
}
