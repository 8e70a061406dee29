// Stand-ins for the program's outside peers, on loopback only: `lidar` (the LiDAR: HTTP command,
// capture and firmware port, UDP packet stream for the SDK stand-in, WebSocket /stream),
// `regions` (the fence server WebConnection talks to), `chat` (a chat-completions endpoint).
// Usage: dotnet run --project stubs/Peers -- lidar|regions|chat [port]; tests start them in-process.
using System;

namespace Peers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            IDisposable peer = (args.Length > 0 ? args[0] : "") switch
            {
                "lidar" => new LidarPeer(port),
                "regions" => new RegionsPeer(port),
                "chat" => new ChatPeer(port),
                _ => null,
            };
            if (peer == null)
            {
                Console.Error.WriteLine("usage: Peers lidar|regions|chat [port]");
                Environment.Exit(2);
            }
            Console.WriteLine(args[0] + " listening on 127.0.0.1:" + ((dynamic)peer).Port + "; press Enter to stop");
            Console.ReadLine();
            peer.Dispose();
        }
    }
}
