/*
 * These tests cover three reply paths: discovery JSON read into GoInstance, control replies
 * decoded by GoControlChannel.ParseResponse, and GoTransaction outcomes. ParseResponse takes
 * MessagePack bytes and returns a typed GoResponse, or null with a ReadErrorType. GoTransaction
 * turns a timeout, a stored error or a non-OK status into an exception when CheckResponse or
 * GetResponse is called.
 */
using System;
using System.IO;
using System.Net;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GoPxLSdk.Tests
{
    public class ReplyTests
    {
        [Fact]
        public void GoInstanceIsReadFromDiscoveryJson()
        {
            // The JSON keys differ from the property names: Address maps to IpAddress and Dhcp to
            // IsDhcp, and a string serial number is parsed to uint.
            var instance = JsonConvert.DeserializeObject<GoInstance>(
                "{\"Address\": \"192.0.2.10\", \"Gateway\": \"192.0.2.1\", \"Mask\": \"255.255.255.0\", \"SerialNumber\": \"123456\"," +
                " \"Dhcp\": true, \"AddressConflict\": true, \"ControlPort\": 3600, \"GdpPort\": 3601, \"DeviceModel\": \"2520\"}");

            Assert.Equal(IPAddress.Parse("192.0.2.10"), instance.IpAddress);
            Assert.Equal(IPAddress.Parse("192.0.2.1"), instance.Gateway);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), instance.Mask);
            Assert.Equal(123456u, instance.SerialNumber);
            Assert.True(instance.IsDhcp);
            Assert.True(instance.IsAddressConflict);
            Assert.Equal(3601, instance.GdpPort);

            // The serial number may come as a number too, and is written back as it was read.
            var fromNumber = JsonConvert.DeserializeObject<GoInstance>("{\"SerialNumber\": 98765}");
            Assert.Equal(98765u, fromNumber.SerialNumber);
            // Writing the object back uses the JSON key Address again, not the property name.
            var written = JObject.Parse(JsonConvert.SerializeObject(instance));
            Assert.Equal("192.0.2.10", (string)written["Address"]);
            Assert.Equal(123456u, JsonConvert.DeserializeObject<GoInstance>(written.ToString()).SerialNumber);
        }

        private static GoResponse Parse(string json, out ReadErrorType errorType)
        {
            // ConvertFromJson lets replies be written as JSON but fed in as the MessagePack bytes
            // the channel reads; the discarded out parameter is the decoding exception checked in
            // BadRepliesAreReadErrorsOfTheirKind.
            return GoControlChannel.ParseResponse(MessagePackSerializer.ConvertFromJson(json), out errorType, out _);
        }

        [Fact]
        public void RepliesAreBuiltByTheirType()
        {
            // The reply type selects the class, the test expects status -999 to read as
            // ErrorNotFound, and the payload stays a JObject.
            var reply = Parse("{\"type\": \"request\", \"status\": -999, \"path\": \"/system\", \"payload\": {\"runState\": \"Ready\"}}", out _);
            var request = Assert.IsType<GoRequestResponse>(reply);
            Assert.Equal(GoStatus.ErrorNotFound, request.Status);
            Assert.Equal("/system", request.Path);
            Assert.Equal("Ready", (string)request.Payload["runState"]);

            // A notification with no status reads as Error, and one with no payload leaves Payload
            // null.
            var notification = Assert.IsType<GoNotificationResponse>(Parse("{\"type\": \"notification\", \"eventType\": \"deleted\"}", out _));
            Assert.Equal(GoNotificationType.Deleted, notification.NotificationType);
            Assert.Equal(GoStatus.Error, notification.Status);
            Assert.Null(notification.Payload);
        }

        [Fact]
        public void BadRepliesAreReadErrorsOfTheirKind()
        {
            Assert.Null(Parse("{\"type\": \"answer\", \"status\": 1}", out var unknownType));
            Assert.Equal(ReadErrorType.InvalidMessageType, unknownType);

            // A known type that lacks a required field is a content error rather than a type
            // error.
            Assert.Null(Parse("{\"type\": \"notification\", \"status\": 1}", out var noEventType));
            Assert.Equal(ReadErrorType.InvalidMessageContent, noEventType);

            // 0xc1 is the one byte value MessagePack never uses, so decoding fails and the
            // exception comes back in error.
            Assert.Null(GoControlChannel.ParseResponse(new byte[] { 0xc1 }, out var notMessagePack, out var error));
            Assert.Equal(ReadErrorType.DeserializationError, notMessagePack);
            Assert.NotNull(error);

            // Building a response directly with an unknown type throws instead of returning null.
            Assert.Throws<ArgumentException>(() => new GoResponse("answer", new JObject()));
        }

        [Fact]
        public void TransactionFailsOnTimeoutErrorAndNonOkStatus()
        {
            var pending = new GoTransaction(new GoRequest(GoRequestMethod.Read, "/system"));
            // A transaction with no reply fails once the wait given to CheckResponse runs out.
            Assert.Throws<GoChannelException>(() => pending.CheckResponse(20));

            var failed = new GoTransaction(new GoRequest(GoRequestMethod.Read, "/system"));
            failed.OnError(new IOException("broken pipe"));
            // An error passed to OnError is raised from GetResponse with the same message.
            Assert.Equal("broken pipe", Assert.Throws<GoChannelException>(() => failed.GetResponse()).Message);

            var notFound = new GoTransaction(new GoRequest(GoRequestMethod.Read, "/nothing"));
            notFound.OnResponse(new GoRequestResponse(new JObject { ["status"] = (int)GoStatus.ErrorNotFound }));
            // A reply that arrives but has a non-OK status throws GoRequestException carrying that
            // reply.
            var e = Assert.Throws<GoRequestException>(() => notFound.GetResponse());
            Assert.Equal(GoStatus.ErrorNotFound, e.Response.Status);

            var ok = new GoTransaction(new GoRequest(GoRequestMethod.Read, "/system"));
            ok.OnResponse(new GoRequestResponse(new JObject { ["status"] = 1, ["payload"] = new JObject { ["a"] = 2 } }));
            Assert.Equal(2, (int)ok.GetResponse().Payload["a"]);
        }
    }
}
