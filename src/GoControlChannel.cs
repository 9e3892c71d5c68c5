/*
 * Sends requests to a control port over TCP and hands the replies on to callbacks. Connect opens
 * the socket and starts a background read thread bound to that client. SendRequest turns a request
 * into a JSON object, converts it to MessagePack and writes it as one framed section. The read
 * thread frames each incoming section, turns it into a response with ParseResponse, and passes the
 * result to the response handler or the read error handler. Disconnect and the read loop share the
 * _connected flag, which lets the loop tell a requested close from a broken connection.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
	/// <summary>
	/// Unknown covers transport failures in the read loop. The other three match the stages of
	/// ParseResponse in order: decoding the bytes, reading the "type" field, and building the
	/// response object.
	/// </summary>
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

	public interface IGoCtrlChannel : IDisposable
	{
		void Connect(IPAddress address, ushort port, int connectionTimeout = 1000000);
		void Disconnect();
		bool IsConnected { get; }
		void SendRequest(GoRequest request);
		void SetResponseHandler(GoCtrlChannelResponseHandler callback);
		void SetWriteErrorHandler(GoCtrlChannelWriteErrorHandler callback);
		void SetReadErrorHandler(GoCtrlChannelReadErrorHandler callback);
	}

	/// <summary>
	/// The TCP connection to a system's control port. Each message is one section with a uint size
	/// that counts itself, holding the MessagePack bytes of the message's map. A read thread hands
	/// every reply to the response handler while the channel is connected.
	/// </summary>
	public class GoControlChannel : IGoCtrlChannel
	{
		/// <summary>
		/// StringEnumConverter writes GoRequestMethod by its EnumMember value. For example, Sub
		/// goes out as "sub" and not as the number 5.
		/// </summary>
		private static readonly JsonSerializer _requestSerializer = JsonSerializer.Create(new JsonSerializerSettings {
			Converters = { new StringEnumConverter() }
		});

		private readonly object _writeLock = new object();
		private TcpClient _client;
		private GoBinaryWriter _writer;
		private Thread _readThread;
		/// <summary>
		/// Disconnect writes this flag on the caller's thread and the read thread checks it on
		/// every loop, which is why it is volatile.
		/// </summary>
		private volatile bool _connected;
		private GoCtrlChannelResponseHandler _responseHandler;
		private GoCtrlChannelReadErrorHandler _readErrorHandler;
		private GoCtrlChannelWriteErrorHandler _writeErrorHandler;

		public bool IsConnected => _connected;

		/// <summary>
		/// The timeout is in microseconds.
		/// </summary>
		public void Connect(IPAddress address, ushort port, int connectionTimeout = 1000000) {
			// Closes and joins any earlier client and read thread before they are replaced.
			Disconnect();

			var client = new TcpClient(address.AddressFamily);
			bool inTime;
			try {
				// A tick is 100 ns, so microseconds times 10 gives ticks: the default 1,000,000 µs
				// becomes 10,000,000 ticks, which is 1 s. The 10L makes the multiplication long.
				// Wait returns false on timeout, and a failed connect surfaces as an
				// AggregateException.
				inTime = client.ConnectAsync(address, port).Wait(TimeSpan.FromTicks(connectionTimeout * 10L));
			} catch (AggregateException e) {
				client.Dispose();
				throw new GoChannelException($"No connection to {address}:{port}: {e.InnerException?.Message}");
			}
			if (!inTime) {
				client.Dispose();
				throw new GoChannelException($"No connection to {address}:{port} within the timeout.");
			}

			_client = client;
			_writer = new GoBinaryWriter(client.GetStream());
			_connected = true;
			// The lambda captures the local client, not the field, so the loop keeps reading its
			// own connection even after _client is cleared or replaced.
			_readThread = new Thread(() => ReadLoop(client)) { IsBackground = true, Name = "GoControlChannel read" };
			_readThread.Start();
		}

		public void Disconnect() {
			// The flag is cleared before the client is disposed, so the read loop treats the
			// exception this causes as a requested close and reports nothing.
			_connected = false;
			_client?.Dispose();
			_client = null;
			// Skipping the join on the read thread itself avoids a self-join deadlock when a
			// handler running on that thread calls Disconnect.
			if (_readThread != null && _readThread != Thread.CurrentThread) {
				_readThread.Join();
			}
			_readThread = null;
		}

		public void SendRequest(GoRequest request) {
			var message = new JObject {
				["method"] = JToken.FromObject(request.Method, _requestSerializer),
				["path"] = request.Path,
				["payload"] = request.Payload
			};

			try {
				var bytes = MessagePackSerializer.ConvertFromJson(message.ToString(Formatting.None));
				// The lock covers begin, body, end and flush together, so the section from one
				// sender is complete before another thread starts its own.
				lock (_writeLock) {
					_writer.BeginWrite<uint>(true);
					_writer.Write(bytes);
					_writer.EndWrite();
					_writer.Flush();
				}
			} catch (Exception e) {
				// Failures in conversion or writing never reach the caller. They go to the write
				// error handler with the request's Id.
				_writeErrorHandler?.Invoke(request.Id, e);
			}
		}

		public void SetResponseHandler(GoCtrlChannelResponseHandler callback) {
			_responseHandler = callback;
		}

		public void SetWriteErrorHandler(GoCtrlChannelWriteErrorHandler callback) {
			_writeErrorHandler = callback;
		}

		public void SetReadErrorHandler(GoCtrlChannelReadErrorHandler callback) {
			_readErrorHandler = callback;
		}

		public void Dispose() {
			Disconnect();
		}

		private void ReadLoop(TcpClient client) {
			var reader = new GoBinaryReader(client.GetStream());
			while (_connected) {
				byte[] body;
				try {
					reader.BeginRead<uint>(true);
					body = reader.ReadSectionRemainingBytesAsStream().ToArray();
					reader.EndRead();
				} catch (Exception e) {
					// The connection is closed or broken; a Disconnect of our own is no error.
					if (_connected) {
						_connected = false;
						_readErrorHandler?.Invoke(ReadErrorType.Unknown, e);
					}
					return;
				}

				// A parse failure does not stop the loop; only a framing or transport exception
				// ends it.
				var response = ParseResponse(body, out var errorType, out var error);
				if (response != null) {
					_responseHandler?.Invoke(response);
				} else {
					_readErrorHandler?.Invoke(errorType, error);
				}
			}
		}

		/// <summary>
		/// Builds the reply from a message body, or returns null with the kind of read error.
		/// </summary>
		internal static GoResponse ParseResponse(byte[] body, out ReadErrorType errorType, out Exception error) {
			JObject message;
			GoResponseType type;
			try {
				message = JObject.Parse(MessagePackSerializer.ConvertToJson(body));
			} catch (Exception e) {
				errorType = ReadErrorType.DeserializationError;
				error = e;
				return null;
			}

			try {
				// Matching ignores case, so "notification" gives Notification. Enum.Parse also
				// accepts numeric text, so "2" gives Stream. A missing key or unknown name throws
				// and is reported as InvalidMessageType.
				type = (GoResponseType) Enum.Parse(typeof(GoResponseType), message["type"].Value<string>(), true);
			} catch (Exception e) {
				errorType = ReadErrorType.InvalidMessageType;
				error = e;
				return null;
			}

			// Both outputs are set before the switch so that a successful return carries Unknown
			// and null.
			errorType = ReadErrorType.Unknown;
			error = null;
			try {
				switch (type) {
					case GoResponseType.Request:
						return new GoRequestResponse(message);
					case GoResponseType.Notification:
						return new GoNotificationResponse(message);
					default:
						// Stream and Response replies have no subclass and are built as a plain
						// GoResponse.
						return new GoResponse(type, message);
				}
			} catch (Exception e) {
				errorType = ReadErrorType.InvalidMessageContent;
				error = e;
				return null;
			}
		}
	}
}
