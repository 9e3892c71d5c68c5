namespace GoPxLSdk
{
    using System;
    using Newtonsoft.Json.Linq;
    using MessagePack;

    [MessagePackObject(keyAsPropertyName: false, AllowPrivate = true)]
	public sealed class GoNotificationResponse : GoResponse
    {
        /// <summary>
        /// Key names the MessagePack field that carries the notification kind; it matches the JSON
        /// key read in the constructor.
        /// </summary>
        [Key("eventType")]
        public GoNotificationType NotificationType { get; } = GoNotificationType.Updated;

        /// <summary>
        /// Dynamic formatter requires parameterless constructor.
        /// </summary>
        /// <remarks>
        /// "Extend another exception but doesn't serializable on Unity IL2CPP" issue
        /// https://github.com/neuecc/MessagePack-CSharp/issues/293
        /// </remarks>
        internal GoNotificationResponse() { }

		public GoNotificationResponse(JObject fullmsg)
			: base(GoResponseType.Notification, fullmsg)
		{
            // Throws if the message has no eventType; Value<string>() on a missing token
            // dereferences null.
            var strNotificationType = fullmsg["eventType"].Value<string>();
            // Parsing ignores case, so "updated" and "Updated" both map to the same member; an
            // unknown name throws ArgumentException.
            NotificationType = (GoNotificationType)Enum.Parse(typeof(GoNotificationType), strNotificationType, true);
		}
    }
}
