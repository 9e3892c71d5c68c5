using System;
using System.Net.Sockets;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
	public enum ReadErrorType
	{
		Unknown,
		DeserializationError,
		InvalidMessageType,
		InvalidMessageContent
	}

	public delegate void GoCtrlChannelResponseHandler(GoResponse response);
	public delegate void GoCtrlChannelReadErrorHandler(ReadErrorType readErrorType, Exception e);
	public delegate void GoCtrlChannelWriteErrorHandler(ulong id, Exception e);

	/// <summary>
	/// Responses and errors come back through the registered handlers rather than as return values
	/// of SendRequest.
	/// </summary>
	public interface IGoCtrlChannel : IDisposable
	{
		/// <summary>
		/// The default timeout is passed unchanged to the implementation; its unit is set there.
		/// </summary>
		void Connect(IPAddress address, ushort port, int connectionTimeout = 1000000);
		void Disconnect();
		bool IsConnected { get; }
		void SendRequest(GoRequest request);
		void SetResponseHandler(GoCtrlChannelResponseHandler callback);
		void SetWriteErrorHandler(GoCtrlChannelWriteErrorHandler callback);
		void SetReadErrorHandler(GoCtrlChannelReadErrorHandler callback);
	}

}
