using System.Threading;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
    /// <summary>
    /// One request to the control service. Id is unique per request within the process, so a
    /// write error can be matched to the request it belongs to.
    /// </summary>
    public class GoRequest
    {
        private static long _lastId;

        public ulong Id { get; }
        public GoRequestMethod Method { get; }
        public string Path { get; }
        public JObject Payload { get; }

        public GoRequest(GoRequestMethod method, string path, JObject payload = null)
        {
            Id = (ulong)Interlocked.Increment(ref _lastId);
            Method = method;
            Path = path;
            Payload = payload;
        }
    }
}
