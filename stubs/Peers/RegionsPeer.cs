// Stand-in peer (see Program.cs).
using System;

namespace Peers
{
    public partial class RegionsPeer : IDisposable
    {
        public int Port;

        public RegionsPeer(int port)
        {
            Port = port;
        }

        public void Dispose()
        {
        }
    }
}
