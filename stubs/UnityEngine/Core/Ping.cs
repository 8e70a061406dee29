// Stand-in for Unity's UnityEngine.Ping (engine not available here), handing on to
// System.Net.NetworkInformation.Ping. As in Unity, isDone turns true only when a reply came back;
// a host that does not answer leaves isDone false.
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool m_IsDone;
        private volatile bool m_Destroyed;

        public Ping(string address)
        {
            ip = address;
            Task.Run(async () =>
            {
                for (int attempt = 0; attempt < 5 && !m_Destroyed; attempt++)
                {
                    try
                    {
                        using (var p = new System.Net.NetworkInformation.Ping())
                        {
                            PingReply reply = await p.SendPingAsync(address, 1000).ConfigureAwait(false);
                            if (reply.Status == IPStatus.Success)
                            {
                                m_IsDone = true;
                                return;
                            }
                        }
                    }
                    catch (Exception e) when (e is PingException || e is ArgumentException || e is InvalidOperationException)
                    {
                        return;
                    }
                }
            });
        }

        public bool isDone => m_IsDone;

        public string ip { get; }

        public void DestroyPing() => m_Destroyed = true;
    }
}
