/*
 * Builds a notification response from a parsed JSON message, adding the event type on top of the
 * common response fields.
 */
using System;
using MessagePack;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
    [MessagePackObject(false, AllowPrivate = true)]
    public sealed class GoNotificationResponse : GoResponse
    {
        [Key("eventType")]
        public GoNotificationType NotificationType { get; } = GoNotificationType.Updated;

        // for msgpack deserializer
        internal GoNotificationResponse() { }

        public GoNotificationResponse(JObject fullmsg): base(GoResponseType.Notification, fullmsg) {
            var notificationType = fullmsg["eventType"].Value<string>();
            // The parse ignores case, so "updated" maps to Updated.
            NotificationType = (GoNotificationType) Enum.Parse(typeof(GoNotificationType), notificationType, true);
        }
    }
}
