// Part of the stand-in for the sensor system (see Program.cs): not the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SensorSystem
{
    /// <summary>
    /// Serves the control port: each message is a uint size that counts itself, then a MessagePack
    /// map. A read returns the stored payload of a path, an update writes the payload's keys into
    /// it, and the start and stop calls set the run state of /system. While the system runs, each
    /// client of the data port gets one data set a second, built from the "rendering" entry.
    /// </summary>
    public class SensorSystemServer : IDisposable
    {
        private const int StatusOk = 1;
        private const int StatusNotFound = -999;
        private const int StatusCommand = -998;

        private const string DataPortPath = "/controls/gocator";

        private readonly JObject _resources;
        private readonly List<TcpClient> _dataClients = new List<TcpClient>();
        private TcpListener _controlListener;
        private TcpListener _dataListener;
        private ulong _dataSetId;
        private volatile bool _stopped;

        public SensorSystemServer(JObject resources)
        {
            _resources = resources;
        }

        public int ControlPort => ((IPEndPoint)_controlListener.LocalEndpoint).Port;

        /// <summary>
        /// Port 0 takes a free port; ControlPort tells which.
        /// </summary>
        public void Start(int controlPort)
        {
            _controlListener = new TcpListener(IPAddress.Loopback, controlPort);
            _controlListener.Start();
            StartThread(() => Accept(_controlListener, ServeControl));

            _dataListener = new TcpListener(IPAddress.Loopback, (int)_resources[DataPortPath]["serverPort"]);
            _dataListener.Start();
            StartThread(() => Accept(_dataListener, client => { lock (_dataClients) _dataClients.Add(client); }));
            StartThread(SendData);
        }

        public void Dispose()
        {
            _stopped = true;
            _controlListener?.Stop();
            _dataListener?.Stop();
            lock (_dataClients)
            {
                _dataClients.ForEach(client => client.Dispose());
                _dataClients.Clear();
            }
        }

        private void SendData()
        {
            while (!_stopped)
            {
                Thread.Sleep(1000);
                lock (_dataClients)
                {
                    if (_dataClients.Count == 0)
                    {
                        continue;
                    }
                }

                byte[] message;
                lock (_resources)
                {
                    if ((string)_resources["/system"]["runState"] != "Running")
                    {
                        continue;
                    }
                    message = RenderingMessage.Write(_resources["rendering"] as JObject, ++_dataSetId);
                }

                lock (_dataClients)
                {
                    foreach (var client in _dataClients.ToArray())
                    {
                        try
                        {
                            client.GetStream().Write(message, 0, message.Length);
                        }
                        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                        {
                            client.Dispose();
                            _dataClients.Remove(client);
                        }
                    }
                }
            }
        }

        private static void StartThread(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }

        private static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    StartThread(() => serve(client));
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void ServeControl(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new BinaryReader(stream);
                var writer = new BinaryWriter(stream);
                try
                {
                    while (true)
                    {
                        var size = reader.ReadUInt32();
                        var body = reader.ReadBytes((int)size - sizeof(uint));
                        var request = JObject.Parse(MessagePackSerializer.ConvertToJson(body));
                        var reply = Handle(request);
                        Console.WriteLine($"{request["method"]} {request["path"]} {reply["status"]}");

                        var bytes = MessagePackSerializer.ConvertFromJson(reply.ToString(Formatting.None));
                        writer.Write((uint)(bytes.Length + sizeof(uint)));
                        writer.Write(bytes);
                        writer.Flush();
                    }
                }
                catch (Exception e)
                {
                    // The client went away, or sent what is no request: either way it is dropped.
                    if (!(e is IOException || e is ObjectDisposedException))
                    {
                        Console.WriteLine($"dropped a client: {e.Message}");
                    }
                }
            }
        }

        private JObject Handle(JObject request)
        {
            var path = (string)request["path"];
            var reply = new JObject { ["type"] = "request", ["status"] = StatusOk, ["path"] = path };
            lock (_resources)
            {
                var resource = _resources[path] as JObject;
                switch ((string)request["method"])
                {
                    case "read" when resource != null:
                        reply["payload"] = resource.DeepClone();
                        break;
                    case "update" when resource != null:
                        if (request["payload"] is JObject payload)
                        {
                            foreach (var property in payload.Properties())
                            {
                                resource[property.Name] = property.Value.DeepClone();
                            }
                        }
                        break;
                    case "call" when path == "/system/commands/start":
                        _resources["/system"]["runState"] = "Running";
                        break;
                    case "call" when path == "/system/commands/stop":
                        _resources["/system"]["runState"] = "Ready";
                        break;
                    case "read":
                    case "update":
                    case "call":
                        reply["status"] = StatusNotFound;
                        break;
                    default:
                        reply["status"] = StatusCommand;
                        break;
                }
            }
            return reply;
        }
    }
}
