// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation (engine not available here):
// what SendWebRequest returns; done when the request has finished (or failed).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }
}
