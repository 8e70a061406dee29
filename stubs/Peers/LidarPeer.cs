// Stand-in peer (see Program.cs).
using System;

namespace Peers
{
    public partial class LidarPeer : IDisposable
    {
        public int Port;

        public LidarPeer(int port)
        {
            Port = port;
        }

        public void Dispose()
        {
        }
    }
}
