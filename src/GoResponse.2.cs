using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GoPxLSdk
{
    [MessagePackObject(AllowPrivate = true)]
    public class GoResponse
    {
        internal GoResponse() {}

        [Key("type")]
        public GoResponseType Type { get; }

        [Key("payload")]
        public JObject Payload { get; }

        [Key("path")]
        public string Path { get; }

        [Key("status")]
        internal readonly int _status;
        
        [IgnoreMember]
        public GoStatus Status => (GoStatus)_status;

        /// <summary>
        /// Raw keeps the whole message and is excluded from MessagePack and JSON.
        /// </summary>
        [IgnoreMember]
        [JsonIgnore]
        public JObject Raw { get; }

        public GoResponse(GoResponseType type, JObject fullmsg)
        {
            Raw = fullmsg;

            Type = type;
            Payload = fullmsg["payload"] as JObject;
            Path = fullmsg["path"]?.Value<string>();
            // A missing status defaults to 0; a missing path or non-object payload leaves null.
            _status = fullmsg["status"]?.Value<int>() ?? 0;
        }

        /// <summary>
        /// Type text is matched case-insensitively; an unknown name makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        public GoResponse(string type, JObject fullmsg) 
            : this(
                  (GoResponseType)Enum.Parse(typeof(GoResponseType), type, true), 
                  fullmsg)
        { }
    }
}
