// Stand-in for the LiDAR (see Program.cs): one HTTP port on loopback for the command, capture and
// firmware requests (LidarPeer.Http.cs) and the WebSocket /stream; the point packets it streams
// (LidarPeer.Stream.cs) go to the SDK stand-in over UDP and to /stream clients.
using System;
using System.Net;

namespace Peers
{
    public partial class LidarPeer : IDisposable
    {
        /// <summary>The HTTP port (0 in the constructor: a free one is picked).</summary>
        public int Port;

        public LidarPeer(int port)
        {
            Port = port;
            StartHttp();
            StartStream();
        }

        public void Dispose()
        {
            StopStream();
            StopHttp();
        }

        partial void StartHttp();
        partial void StopHttp();
        partial void StartStream();
        partial void StopStream();
        /// <summary>A WebSocket request to /stream (handled by the stream part).</summary>
        partial void HandleStream(HttpListenerContext context);
    }
}
