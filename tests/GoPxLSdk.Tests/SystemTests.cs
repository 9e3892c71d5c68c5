using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using SensorSystem;
using Xunit;

namespace GoPxLSdk.Tests
{
    /// <summary>
    /// The stand-in system, hosted in the test on free loopback ports with the test's own resources.
    /// </summary>
    public sealed class StandInSystem : IDisposable
    {
        public SensorSystemServer Server { get; }
        public ushort DataPort { get; } = FreePort();

        public StandInSystem()
        {
            var resources = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "system.json")));
            resources["/controls/gocator"]["serverPort"] = DataPort;
            Server = new SensorSystemServer(resources);
            Server.Start(0);
        }

        public static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public GoSystem Connect()
        {
            var system = new GoSystem(IPAddress.Loopback, (ushort)Server.ControlPort);
            system.Connect();
            return system;
        }

        public void Dispose() => Server.Dispose();
    }

    public class SystemTests : IClassFixture<StandInSystem>
    {
        private readonly StandInSystem _standIn;

        public SystemTests(StandInSystem standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void StartAndStopChangeTheRunState()
        {
            using (var system = _standIn.Connect())
            {
                Assert.True(system.IsConnected);
                system.Start();
                Assert.Equal(GoSystem.State.Running, system.RunningState());
                system.Stop();
                Assert.Equal(GoSystem.State.Ready, system.RunningState());
            }
        }

        [Fact]
        public void QuickEditIsEnabledAndDisabled()
        {
            using (var system = _standIn.Connect())
            {
                system.EnableQuickEdit();
                Assert.True(system.QuickEditEnabled());
                system.DisableQuickEdit();
                Assert.False(system.QuickEditEnabled());
            }
        }

        [Fact]
        public void GdpPortIsTheSystemsDataPort()
        {
            using (var system = _standIn.Connect())
            {
                Assert.Equal(_standIn.DataPort, system.GdpPort());
            }
        }

        [Fact]
        public void SensorPathIsFoundBySerialNumber()
        {
            using (var system = _standIn.Connect())
            {
                Assert.Equal("/scan/engines/1/scanners/0/sensors/0", system.SensorPath("5002"));
                Assert.Equal("", system.SensorPath("9999"));
            }
        }

        [Fact]
        public void ReadOfAMissingPathThrowsWithItsStatus()
        {
            using (var system = _standIn.Connect())
            {
                var e = Assert.Throws<GoRequestException>(() => system.Client().Read("/no/such/path").CheckResponse());
                Assert.Equal(GoStatus.ErrorNotFound, e.Response.Status);
                Assert.Equal("/no/such/path", e.Response.Path);
            }
        }

        [Fact]
        public void ConnectWithNoSystemListeningThrows()
        {
            var system = new GoSystem(IPAddress.Loopback, StandInSystem.FreePort());
            Assert.Throws<GoChannelException>(() => system.Connect());
            Assert.False(system.IsConnected);
            Assert.Throws<GoChannelException>(() => system.Client().Read("/system"));
        }
    }
}
