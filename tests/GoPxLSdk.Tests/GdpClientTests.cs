/*
 * Tests GoGdpClient against a loopback listener that the test owns. Serve connects the client,
 * writes the test's bytes from the server side and then runs the receive check. Message frames a
 * body the way ReceiveData reads it: a size that counts itself, the ushort type, then the body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GoPxLSdk.GoGdpMsg;
using Xunit;

namespace GoPxLSdk.Tests
{
    /// <summary>
    /// GoGdpClient against a data port of the test's own, which sends the bytes the test writes.
    /// </summary>
    public class GdpClientTests
    {
        /// <summary>
        /// Port 0 lets the system choose a free port. The client's Connect completes from the
        /// listen backlog before AcceptTcpClient runs. send finishes before receive starts, so the
        /// bytes wait in the socket buffers.
        /// </summary>
        private static void Serve(Action<NetworkStream> send, Action<GoGdpClient> receive)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new GoGdpClient())
                {
                    client.Connect(IPAddress.Loopback, (ushort)((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var server = listener.AcceptTcpClient())
                    {
                        send(server.GetStream());
                        receive(client);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The size is written by EndWrite once the body length is known. It covers its own four
        /// bytes, the two-byte type and the body.
        /// </summary>
        private static byte[] Message(MessageType type, byte[] body)
        {
            var stream = new MemoryStream();
            var w = new GoBinaryWriter(stream);
            w.BeginWrite<uint>(true);
            w.Write((ushort)type);
            w.Write(body);
            w.EndWrite();
            return stream.ToArray();
        }

        [Fact]
        public void MessageOfATypeWithoutAClassIsSkipped()
        {
            // Stamp has no class in GoGdpClient.Create, so its seven body bytes must be skipped
            // through the section size for the Rendering message after them to be read.
            var stamp = Message(MessageType.Stamp, new byte[] { 1, 2, 3, 4, 5, 6, 7 });
            var rendering = Message(MessageType.Rendering, GdpMsgTests.Rendering());
            Serve(stream => { stream.Write(stamp); stream.Write(rendering); }, client =>
            {
                // Only the Rendering message is returned. Its data set id of 7 is the one that
                // GdpMsgTests.Rendering encodes.
                var message = Assert.Single(client.ReceiveData(5000));
                Assert.Equal(MessageType.Rendering, message.Type);
                Assert.Equal(7UL, message.DataSetId);
            });
        }

        [Fact]
        public void ReceiveFailsPastTheTimeoutAndOnAClosedConnection()
        {
            // The server sends nothing, so the 200 ms budget runs out. The message that
            // ReceiveData throws for that case contains "within the timeout".
            Serve(stream => { }, client => Assert.Contains("timeout", Assert.Throws<GoChannelException>(() => client.ReceiveData(200)).Message));
            // Closing the server stream ends the client's read, and ReceiveData reports that with
            // its "closed" message instead of a timeout.
            Serve(stream => stream.Close(), client => Assert.Contains("closed", Assert.Throws<GoChannelException>(() => client.ReceiveData(5000)).Message));
        }
    }
}
