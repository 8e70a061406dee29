// Replacement for the BestHTTP asset: HTTPResponse, the status, headers and body of one answered request.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        /// <summary>The reason phrase of the status line, e.g. "OK".</summary>
        public string Message { get; internal set; } = "";
        /// <summary>Response and content headers; keys are lower case.</summary>
        public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>();
        /// <summary>The whole body; empty when the body was delivered through OnStreamingData.</summary>
        public byte[] Data { get; internal set; } = new byte[0];
        public bool IsStreamed { get; internal set; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        private string dataAsText;
        public string DataAsText => dataAsText ??= Data == null ? "" : Encoding.UTF8.GetString(Data);

        internal void AddHeader(string name, IEnumerable<string> values)
        {
            string key = name.ToLowerInvariant();
            if (!Headers.TryGetValue(key, out var list))
            {
                list = new List<string>();
                Headers[key] = list;
            }
            list.AddRange(values);
        }
    }
}
