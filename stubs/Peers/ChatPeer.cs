// Stand-in peer (see Program.cs).
using System;

namespace Peers
{
    public partial class ChatPeer : IDisposable
    {
        public int Port;

        public ChatPeer(int port)
        {
            Port = port;
        }

        public void Dispose()
        {
        }
    }
}
