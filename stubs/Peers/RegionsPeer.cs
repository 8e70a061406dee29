// Stand-in for the region (fence) server that WebConnection talks to (see Program.cs): a WebSocket
// server on 127.0.0.1 (HttpListener). It keeps the last fence list a client sent
// (zalvitix.box.WebRegions, protobuf-net, one binary message) and sends it to each client that connects.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using zalvitix.box;

namespace Peers
{
    public partial class RegionsPeer : IDisposable
    {
        /// <summary>The listening port (0 in the constructor: a free one is picked).</summary>
        public int Port;

        private readonly HttpListener listener = new HttpListener();
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly object gate = new object();
        private byte[] last;

        public RegionsPeer(int port)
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
            Task.Run(AcceptLoop);
        }

        /// <summary>The fence list last received (a fresh copy), or null before any.</summary>
        public WebRegions Regions
        {
            get
            {
                byte[] data;
                lock (gate)
                {
                    data = last;
                }
                if (data == null)
                {
                    return null;
                }
                using (MemoryStream stream = new MemoryStream(data))
                {
                    return Serializer.Deserialize<WebRegions>(stream);
                }
            }
        }

        /// <summary>How many fence lists the server has received.</summary>
        public int Received { get; private set; }

        private async Task AcceptLoop()
        {
            while (!cts.IsCancellationRequested)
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
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            WebSocket ws;
            try
            {
                ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
            }
            catch (Exception)
            {
                return;
            }
            using (ws)
            {
                try
                {
                    byte[] data;
                    lock (gate)
                    {
                        data = last;
                    }
                    if (data != null)
                    {
                        await ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, cts.Token);
                    }
                    byte[] buffer = new byte[64 * 1024];
                    MemoryStream message = new MemoryStream();
                    while (ws.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                            return;
                        }
                        message.Write(buffer, 0, result.Count);
                        if (!result.EndOfMessage)
                        {
                            continue;
                        }
                        byte[] received = message.ToArray();
                        message.SetLength(0);
                        if (result.MessageType != WebSocketMessageType.Binary)
                        {
                            continue;
                        }
                        try
                        {
                            // Only a readable fence list replaces the kept one.
                            using (MemoryStream stream = new MemoryStream(received))
                            {
                                Serializer.Deserialize<WebRegions>(stream);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("regions: unreadable fence list: " + e.Message);
                            continue;
                        }
                        lock (gate)
                        {
                            last = received;
                            Received++;
                        }
                    }
                }
                catch (Exception)
                {
                    // The client went away or the peer is stopping.
                }
            }
        }

        public void Dispose()
        {
            cts.Cancel();
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
