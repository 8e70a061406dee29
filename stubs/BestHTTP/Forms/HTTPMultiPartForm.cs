// Replacement for the BestHTTP asset: form classes (BestHTTP.Forms) that a request sends as its body.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BestHTTP.Forms
{
    public abstract class HTTPFormBase
    {
        internal abstract HttpContent ToContent();
    }

    /// <summary>multipart/form-data body built from binary parts.</summary>
    public class HTTPMultiPartForm : HTTPFormBase
    {
        private readonly List<(string field, byte[] data, string fileName, string mime)> parts = new List<(string, byte[], string, string)>();

        public void AddBinaryData(string fieldName, byte[] content, string fileName, string mimeType)
        {
            parts.Add((fieldName, content ?? new byte[0], fileName, string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType));
        }

        internal override HttpContent ToContent()
        {
            var multi = new MultipartFormDataContent();
            foreach (var p in parts)
            {
                var part = new ByteArrayContent(p.data);
                part.Headers.ContentType = MediaTypeHeaderValue.Parse(p.mime);
                if (string.IsNullOrEmpty(p.fileName))
                {
                    multi.Add(part, p.field);
                }
                else
                {
                    multi.Add(part, p.field, p.fileName);
                }
            }
            return multi;
        }
    }
}
