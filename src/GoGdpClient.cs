using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GoPxLSdk.GoGdpMsg;

namespace GoPxLSdk
{
    /// <summary>
    /// Receives data messages from a system's data port (GoSystem.GdpPort). Each message is one
    /// section with a uint size that counts itself, holding the ushort message type and then the
    /// message.
    /// </summary>
    public class GoGdpClient : IDisposable
    {
        private const string TIMEOUT_MESSAGE = "No data set was received within the timeout.";

        private TcpClient _client;

        public bool IsConnected => _client != null && _client.Connected;

        public void Connect(IPAddress address, ushort port)
        {
            Disconnect();
            var client = new TcpClient(address.AddressFamily);
            try
            {
                client.Connect(address, port);
            }
            catch (SocketException e)
            {
                client.Dispose();
                throw new GoChannelException($"No connection to {address}:{port}: {e.Message}");
            }
            _client = client;
        }

        public void Disconnect()
        {
            _client?.Dispose();
            _client = null;
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Returns one data set: the messages read until one whose IsLastMsg is true. Messages of a
        /// type that has no class here are skipped. The timeout, in milliseconds, covers the whole
        /// data set.
        /// </summary>
        public List<GoGdpMsg.GoGdpMsg> ReceiveData(int timeout = 20000)
        {
            if (_client == null)
            {
                throw new GoChannelException("The data channel is not connected.");
            }

            var timer = new GoTimer();
            timer.Start(timeout);
            var reader = new GoBinaryReader(_client.GetStream());
            var messages = new List<GoGdpMsg.GoGdpMsg>();
            while (messages.Count == 0 || !messages[messages.Count - 1].IsLastMsg)
            {
                if (timer.IsExpired)
                {
                    throw new GoChannelException(TIMEOUT_MESSAGE);
                }
                _client.ReceiveTimeout = (int)Math.Max(1, timer.Remaining);

                try
                {
                    reader.BeginRead<uint>(true);
                    var message = Create((MessageType)reader.ReadUInt16());
                    message?.Deserialize(reader);
                    reader.EndRead();
                    if (message != null)
                    {
                        messages.Add(message);
                    }
                }
                catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new GoChannelException(TIMEOUT_MESSAGE);
                }
                catch (IOException e)
                {
                    throw new GoChannelException($"The data channel was closed: {e.Message}");
                }
            }
            return messages;
        }

        private static GoGdpMsg.GoGdpMsg Create(MessageType type)
        {
            switch (type)
            {
                case MessageType.Rendering:
                    return new GoGdpRendering();
                default:
                    return null;
            }
        }
    }
}
