// Stand-in for the LiDAR's point stream (the stream part of LidarPeer, see LidarPeer.cs): on loopback
// it streams frames of points as packets, 10 frames a second, while a client is connected:
// - to the SDK stand-in (stubs/sdk/innolidarsdkclient.c) over UDP. It listens for UDP on 127.0.0.1 at
//   the same number as its HTTP port. Text datagrams from the SDK: "model" -> it answers
//   "model EMX"; "hello" -> it streams to the sender for the next 3 s (the SDK repeats it every
//   second while started); "bye" -> it stops streaming to the sender. A reboot (set_reboot=1 on the
//   HTTP part) drops every client.
// - to WebSocket clients of /stream (HandleStream, called by the HTTP part), one binary message per
//   packet, until the client closes.
// The scene: the LiDAR stands 1.8 m above flat ground facing a wall 40 m ahead. A frame has 64 scan
// lines (elevation +6.5 to -25 degrees, 0.5 degree steps; scan_id = line) of 1200 points (azimuth -60
// to +59.9 degrees, 0.1 degree steps; scan_idx = index), with a little range noise; one packet per line.
// Packet: the common 70-byte header (magic 0x176A, lidar type 0, item type 0x05, reflectivity flag),
// then raw items of the stand-in's own layout (stride 24), described at the top of innolidarsdkclient.c.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peers
{
    public partial class LidarPeer
    {
        public const int ScanLines = 64;
        public const int PointsPerLine = 1200;
        public const int PointsPerFrame = ScanLines * PointsPerLine;
        public const string Model = "EMX";

        /// <summary>Clients the stream goes to now (SDK sockets and WebSockets).</summary>
        public int StreamClients
        {
            get
            {
                lock (streamGate)
                {
                    return ActiveUdpClients().Count + webSockets.Count;
                }
            }
        }

        /// <summary>Frames sent so far.</summary>
        public long FramesSent;

        private readonly object streamGate = new object();
        private readonly Dictionary<IPEndPoint, DateTime> udpClients = new Dictionary<IPEndPoint, DateTime>();
        private readonly List<WebSocket> webSockets = new List<WebSocket>();
        private Socket udp;
        private volatile bool streaming;
        private Thread sendThread;
        private Thread receiveThread;
        private byte[][] linePackets;

        partial void StartStream()
        {
            linePackets = BuildLines();
            udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udp.SendBufferSize = 4 * 1024 * 1024;
            udp.Bind(new IPEndPoint(IPAddress.Loopback, Port));
            if (Port == 0)
            {
                Port = ((IPEndPoint)udp.LocalEndPoint).Port;
            }
            streaming = true;
            receiveThread = new Thread(ReceiveRequests) { IsBackground = true, Name = "lidar peer requests" };
            receiveThread.Start();
            sendThread = new Thread(SendFrames) { IsBackground = true, Name = "lidar peer stream" };
            sendThread.Start();
        }

        partial void StopStream()
        {
            streaming = false;
            udp?.Close();
            sendThread?.Join(2000);
            receiveThread?.Join(2000);
            lock (streamGate)
            {
                foreach (WebSocket ws in webSockets)
                {
                    ws.Abort();
                }
                webSockets.Clear();
                udpClients.Clear();
            }
        }

        /// <summary>
        /// set_reboot=1 (HTTP part): the stream starts over without its clients; the SDK's next
        /// "hello" (within a second) brings it back, WebSocket clients are dropped.
        /// </summary>
        partial void RestartStream()
        {
            lock (streamGate)
            {
                foreach (WebSocket ws in webSockets)
                {
                    ws.Abort();
                }
                webSockets.Clear();
                udpClients.Clear();
            }
        }

        partial void HandleStream(HttpListenerContext context)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            WebSocket ws = context.AcceptWebSocketAsync(null).GetAwaiter().GetResult().WebSocket;
            lock (streamGate)
            {
                webSockets.Add(ws);
            }
            // Reads until the client closes, so that its close is answered; the stream thread sends.
            Task.Run(async () =>
            {
                byte[] buffer = new byte[1024];
                try
                {
                    while (ws.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close)
                        {
                            lock (streamGate)
                            {
                                webSockets.Remove(ws);
                            }
                            lock (ws)
                            {
                                ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    lock (streamGate)
                    {
                        webSockets.Remove(ws);
                    }
                }
            });
        }

        private List<IPEndPoint> ActiveUdpClients()
        {
            List<IPEndPoint> active = new List<IPEndPoint>();
            foreach (KeyValuePair<IPEndPoint, DateTime> c in udpClients)
            {
                if ((DateTime.UtcNow - c.Value).TotalSeconds < 3)
                {
                    active.Add(c.Key);
                }
            }
            return active;
        }

        private void ReceiveRequests()
        {
            byte[] buffer = new byte[2048];
            while (streaming)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = udp.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                IPEndPoint client = (IPEndPoint)from;
                string request = Encoding.ASCII.GetString(buffer, 0, n).Trim();
                if (request == "model")
                {
                    SendTo(Encoding.ASCII.GetBytes("model " + Model), client);
                }
                else if (request == "hello")
                {
                    lock (streamGate)
                    {
                        udpClients[client] = DateTime.UtcNow;
                    }
                }
                else if (request == "bye")
                {
                    lock (streamGate)
                    {
                        udpClients.Remove(client);
                    }
                }
            }
        }

        private void SendTo(byte[] data, IPEndPoint client)
        {
            try
            {
                udp.SendTo(data, client);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void SendFrames()
        {
            ulong frameId = 1;
            DateTime next = DateTime.UtcNow;
            while (streaming)
            {
                List<IPEndPoint> toUdp;
                List<WebSocket> toWs;
                lock (streamGate)
                {
                    toUdp = ActiveUdpClients();
                    toWs = new List<WebSocket>(webSockets);
                }
                if (toUdp.Count == 0 && toWs.Count == 0)
                {
                    Thread.Sleep(20);
                    next = DateTime.UtcNow;
                    continue;
                }
                double startUs = (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds * 1000.0;
                foreach (byte[] packet in linePackets)
                {
                    if (!streaming)
                    {
                        return;
                    }
                    BitConverter.TryWriteBytes(new Span<byte>(packet, 16, 8), startUs);
                    BitConverter.TryWriteBytes(new Span<byte>(packet, 26, 8), frameId);
                    foreach (IPEndPoint c in toUdp)
                    {
                        SendTo(packet, c);
                    }
                    foreach (WebSocket ws in toWs)
                    {
                        SendWebSocket(ws, packet);
                    }
                    Thread.Sleep(1);
                }
                frameId++;
                Interlocked.Increment(ref FramesSent);
                next = next.AddMilliseconds(100);
                TimeSpan wait = next - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                else
                {
                    next = DateTime.UtcNow;
                }
            }
        }

        private void SendWebSocket(WebSocket ws, byte[] packet)
        {
            try
            {
                lock (ws)
                {
                    if (ws.State == WebSocketState.Open && ws.SendAsync(new ArraySegment<byte>(packet), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(2000))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (streamGate)
            {
                webSockets.Remove(ws);
            }
        }

        /// <summary>The packets of one frame, one per scan line (time and frame id are set when sent).</summary>
        private static byte[][] BuildLines()
        {
            const int header = 70, stride = 24;
            const double height = 1.8, wall = 40.0, deg = Math.PI / 180.0;
            byte[][] lines = new byte[ScanLines][];
            for (int k = 0; k < ScanLines; k++)
            {
                byte[] p = new byte[header + PointsPerLine * stride];
                BitConverter.TryWriteBytes(new Span<byte>(p, 0, 2), (ushort)0x176A);
                p[2] = 2;
                BitConverter.TryWriteBytes(new Span<byte>(p, 10, 4), (uint)p.Length);
                p[15] = 0;
                p[38] = 0x05;
                p[39] = PointsPerLine & 0xFF;
                p[40] = (PointsPerLine >> 8) & 0xFF;
                p[41] = (PointsPerLine >> 16) & 0xFF;
                BitConverter.TryWriteBytes(new Span<byte>(p, 42, 2), (ushort)stride);
                p[48] = 0x02;
                double el = 6.5 - 0.5 * k;
                for (int j = 0; j < PointsPerLine; j++)
                {
                    double az = -60.0 + 0.1 * j;
                    double down = -Math.Sin(el * deg), forward = Math.Cos(el * deg) * Math.Cos(az * deg);
                    double toGround = down > 0 ? height / down : double.MaxValue;
                    double toWall = wall / forward;
                    bool ground = toGround < toWall;
                    // A little range noise (up to +-1 cm), the same every frame.
                    double noise = ((k * 7919 + j * 104729) % 2001 - 1000) / 100000.0;
                    double r = Math.Min(toGround, toWall) + noise;
                    int o = header + j * stride;
                    BitConverter.TryWriteBytes(new Span<byte>(p, o, 2), (ushort)((k * PointsPerLine + j) * 10000L / PointsPerFrame));
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 2, 2), (ushort)k);
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 4, 2), (ushort)j);
                    ushort refl = (ushort)(ground ? 40 : 120);
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 6, 2), refl);
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 8, 2), refl);
                    p[o + 10] = (byte)(j % 5);
                    p[o + 11] = (byte)(k % 4);
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 16, 4), (uint)Math.Round(r * 1000));
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 20, 2), (short)Math.Round(az * 100));
                    BitConverter.TryWriteBytes(new Span<byte>(p, o + 22, 2), (short)Math.Round(el * 100));
                }
                lines[k] = p;
            }
            return lines;
        }
    }
}
