// Replacement for the BestHTTP asset: the request method enum and the callback delegates its callers use.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        TimedOut
    }

    /// <summary>Called on the main thread when a request ends; response is null when the transport failed.</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>Called on the main thread for each streamed body fragment; return true when the fragment was consumed.</summary>
    public delegate bool OnStreamingDataDelegate(HTTPRequest request, HTTPResponse response, byte[] dataFragment, int dataFragmentLength);
}
