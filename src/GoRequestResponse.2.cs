using Newtonsoft.Json.Linq;
using MessagePack;

namespace GoPxLSdk
{
    [MessagePackObject(AllowPrivate = true)]
    public sealed class GoRequestResponse : GoResponse
    {
        internal GoRequestResponse() {}
        /// <summary>
        /// Always tagged as a Request reply; the type is not read from the message.
        /// </summary>
        public GoRequestResponse(JObject fullmsg) : base(GoResponseType.Request, fullmsg) {}
    }
}
