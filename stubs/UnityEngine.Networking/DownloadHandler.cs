// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and DownloadHandlerBuffer (engine not available here):
// keeps the received body; text is it decoded as UTF-8.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        private volatile byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); }
        }

        internal void ReceiveData(byte[] body)
        {
            m_Data = body;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
