/*
 * These integration tests drive a SensorSystemServer hosted in the test process on loopback.
 * StandInSystem is an xUnit class fixture, so one server serves every test in SystemTests. It is
 * built from system.json next to the test assembly, with the data port rewritten to a free one.
 * Each test connects its own GoSystem over the control port and disposes it. Tests that start the
 * system or enable quick edit set it back before finishing, since later tests share the same
 * server state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GoPxLSdk.GoGdpMsg;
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
            // Rewriting the data port to a free one lets GdpPortIsTheSystemsDataPort compare the
            // system's answer with a known value.
            resources["/controls/gocator"]["serverPort"] = DataPort;
            Server = new SensorSystemServer(resources);
            Server.Start(0);
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port, and stopping the listener releases
        /// it for the caller.
        /// </summary>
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
            // The control port is read back from the running server rather than fixed.
            var system = new GoSystem(IPAddress.Loopback, (ushort)Server.ControlPort);
            system.Connect();
            return system;
        }

        /// <summary>
        /// The server is disposed when the fixture is, after the last test in the class.
        /// </summary>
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
                // An unknown serial number yields an empty path, not an exception.
                Assert.Equal("", system.SensorPath("9999"));
            }
        }

        [Fact]
        public void ReadOfAMissingPathThrowsWithItsStatus()
        {
            using (var system = _standIn.Connect())
            {
                // Read returns a transaction, and CheckResponse raises the not-found reply as
                // GoRequestException with its status and path.
                var e = Assert.Throws<GoRequestException>(() => system.Client().Read("/no/such/path").CheckResponse());
                Assert.Equal(GoStatus.ErrorNotFound, e.Response.Status);
                Assert.Equal("/no/such/path", e.Response.Path);
            }
        }

        [Fact]
        public void DataSetHoldsTheRenderingOfTheResourceFile()
        {
            using (var system = _standIn.Connect())
            using (var data = new GoGdpClient())
            {
                // The data client connects before Start so it is attached when the system sends
                // the data set, which ReceiveData returns as one rendering flagged last.
                data.Connect(IPAddress.Loopback, system.GdpPort());
                system.Start();
                try
                {
                    var rendering = Assert.IsType<GoGdpRendering>(Assert.Single(data.ReceiveData()));
                    Assert.True(rendering.IsLastMsg);
                    Assert.Equal("Rendering", rendering.DataSourceId);

                    var g = rendering.Graphics;
                    Assert.Equal(16u, g.PointSetAt(0).Color);
                    Assert.Equal(new GoPoint3d32f(1, 2, 3), Assert.Single(g.PointSetAt(0).Points));
                    Assert.True(g.LineSetAt(0).HasStartPointArrow);
                    Assert.Equal(new GoPoint3d32f(7, 8, 9), g.LineSetAt(0).Points[1]);
                    // Regions come back in the resource file's order, not grouped by type.
                    Assert.Equal(new[] { RegionType.Region3d, RegionType.ProfileRegion2d, RegionType.SurfaceRegion2d }, g.RegionSet.Select(r => r.Type));
                    Assert.Equal(6, ((Region3d)g.RegionAt(0)).Height);
                    Assert.Equal(5, ((ProfileRegion2d)g.RegionAt(1)).AngleY);
                    Assert.Equal(9, ((SurfaceRegion2d)g.RegionAt(2)).Length);
                    Assert.Equal(new GoPoint3d32f(0, 1, 0), Assert.Single(g.PlaneSet).Normal);
                    Assert.Equal(18u, Assert.Single(g.RaySet).Color);
                    var label = Assert.Single(g.LabelSet);
                    Assert.Equal("Peak", label.Text);
                    Assert.Equal(GoLabel.AlignmentType.BOTTOM_RIGHT, label.Alignment);
                    Assert.Equal(new GoPoint3d64f(4, 5, 6), Assert.Single(g.PositionSet).Position);
                }
                finally
                {
                    // Stopping in finally returns the shared server to Ready even when an
                    // assertion fails.
                    system.Stop();
                }
            }
        }

        [Fact]
        public void OpenRequestFailsWhenTheClientDisconnects()
        {
            // This listener never accepts or answers, so the Read below stays pending until the
            // client disconnects.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var client = new GoRestClient();
                client.Connect(IPAddress.Loopback, (ushort)((IPEndPoint)silent.LocalEndpoint).Port);
                var transaction = client.Read("/system");
                client.Disconnect();
                // Disconnect fails the open transaction with a message containing "disconnected"
                // well within the wait given.
                Assert.Contains("disconnected", Assert.Throws<GoChannelException>(() => transaction.CheckResponse(5000)).Message);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ConnectWithNoSystemListeningThrows()
        {
            // FreePort returns a port nobody is listening on, so Connect fails.
            var system = new GoSystem(IPAddress.Loopback, StandInSystem.FreePort());
            Assert.Throws<GoChannelException>(() => system.Connect());
            Assert.False(system.IsConnected);
            // Once Connect has failed, Client().Read also throws GoChannelException.
            Assert.Throws<GoChannelException>(() => system.Client().Read("/system"));
        }
    }
}
