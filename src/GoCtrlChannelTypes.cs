/*
 * Enums shared by the control channel. GoResponseType names are matched against the reply's "type"
 * field. The EnumMember values of GoRequestMethod are the strings the request serializer writes.
 */
using System.Runtime.Serialization;

namespace GoPxLSdk
{
	public enum GoStatus
	{
		/// <summary>
		/// Errors are negative and count upward from -1000. There is no member at -995, so a status
		/// with that value stays an unnamed number.
		/// </summary>
		ErrorState = -1000,
		ErrorNotFound = -999,
		ErrorCommand = -998,
		ErrorParameter = -997,
		ErrorUnimplemented = -996,
		ErrorMemory = -994,
		ErrorTimeout = -993,
		ErrorIncomplete = -992,
		ErrorStream = -991,
		ErrorClosed = -990,
		ErrorVersion = -989,
		ErrorAbort = -988,
		ErrorAlreadyExists = -987,
		ErrorNetwork = -986,
		ErrorHeap = -985,
		ErrorFormat = -984,
		ErrorReadOnly = -983,
		ErrorWriteOnly = -982,
		ErrorBusy = -981,
		ErrorConflict = -980,
		ErrorOs = -979,
		ErrorDevice = -978,
		ErrorFull = -977,
		ErrorInProgress = -976,
		Error = 0,
		Ok = 1,
	}

	public enum GoResponseType
	{
		/// <summary>
		/// These names are parsed case-insensitively from replies, so renaming a member changes
		/// which replies it matches.
		/// </summary>
		Request,
		Notification,
		Stream,
		Response
	}

	public enum GoRequestMethod
	{
		[EnumMember(Value = "create")]
		Create,

		[EnumMember(Value = "read")]
		Read,

		[EnumMember(Value = "update")]
		Update,

		[EnumMember(Value = "delete")]
		Delete,

		[EnumMember(Value = "call")]
		Call,

		[EnumMember(Value = "sub")]
		Sub,

		[EnumMember(Value = "unsub")]
		UnSub,

		[EnumMember(Value = "listSub")]
		ListSub,

		[EnumMember(Value = "clearSub")]
		ClearSub,

		[EnumMember(Value = "stream")]
		Stream,

		[EnumMember(Value = "cancelStream")]
		CancelStream,

		[EnumMember(Value = "listStream")]
		ListStream,
	}

	public enum GoNotificationType
	{
		[EnumMember(Value = "created")]
		Created = 0,

		[EnumMember(Value = "deleted")]
		Deleted = 1,
		[EnumMember(Value = "updated")]
		Updated = 2
	}
}
