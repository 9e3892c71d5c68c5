using System;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
    /// <summary>
    /// Maps one JSON message from the control channel. Raw keeps the whole message and is left out
    /// of both MessagePack and JSON serialization.
    /// </summary>
    [MessagePackObject(false, AllowPrivate = true)]
    public class GoResponse
    {
	    [Key("type")]
	    public GoResponseType Type { get; }

	    [Key("status")]
	    internal readonly int _status;

	    [Key("payload")]
	    public JObject Payload { get; }

	    [Key("path")]
	    public string Path { get; }

	    [IgnoreMember]
	    [JsonIgnore]
	    public JObject Raw { get; }

	    [IgnoreMember]
	    public GoStatus Status => (GoStatus) _status;

	    // for msgpack deserializer
	    internal GoResponse() {}

        public GoResponse(GoResponseType type, JObject fullmsg)
        {
            Raw = fullmsg;
            Type = type;
            Payload = fullmsg["payload"] as JObject;       // can be null, as not all responses need payloads, i.e. just statuses, etc.
            Path = fullmsg["path"]?.Value<string>();       // can be null, as not all responses need a path
            // A missing status reads as 0. Status casts this int without checking it against the
            // GoStatus members.
            _status = fullmsg["status"]?.Value<int>() ?? 0;
        }

        /// <summary>
        /// The type name is matched ignoring case. An unknown name makes Enum.Parse throw.
        /// </summary>
        public GoResponse(string type, JObject fullmsg): this((GoResponseType) Enum.Parse(typeof(GoResponseType), type, true), fullmsg) {}
    }
}
