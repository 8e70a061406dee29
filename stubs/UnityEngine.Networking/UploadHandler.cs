// Stand-in for Unity's UnityEngine.Networking.UploadHandler and UploadHandlerRaw (engine not available here):
// the request body sent by UnityWebRequest.
using System;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        /// <summary>Content-Type of the body; a "Content-Type" request header overrides it.</summary>
        public string contentType { get; set; } = "application/octet-stream";

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
