/*
 * Marks a parsed JSON message as the reply to a request, passing it to the shared response
 * constructor with the Request type.
 */
using GoPxLSdk;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
    [MessagePackObject(false, AllowPrivate = true)]
    public sealed class GoRequestResponse : GoResponse
    {
        // for msgpack deserializer
        internal GoRequestResponse() { }

        public GoRequestResponse(JObject fullmsg): base(GoResponseType.Request, fullmsg) {}
    }
}
