using System;
using System.Net;
using GoPxLSdk;

namespace Example
{
    /// <summary>
    /// Runs a system's jobs through GoSystem: run state, quick edit, data port, sensor path, start
    /// and stop. Arguments: address, control port, serial number.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            var port = args.Length > 1 ? ushort.Parse(args[1]) : (ushort)3600;
            var serialNumber = args.Length > 2 ? args[2] : "181630";

            using (var system = new GoSystem(address, port))
            {
                try
                {
                    system.Connect();
                    Console.WriteLine($"Connected to {address}:{port}");
                    Console.WriteLine($"Run state: {system.RunningState()}");
                    Console.WriteLine($"Quick edit enabled: {system.QuickEditEnabled()}");
                    system.EnableQuickEdit();
                    Console.WriteLine($"Quick edit enabled: {system.QuickEditEnabled()}");
                    system.DisableQuickEdit();
                    Console.WriteLine($"Data port: {system.GdpPort()}");
                    var sensorPath = system.SensorPath(serialNumber);
                    Console.WriteLine(sensorPath == ""
                        ? $"No sensor has serial number {serialNumber}"
                        : $"Sensor {serialNumber}: {sensorPath}");
                    system.Start();
                    Console.WriteLine($"Started; run state: {system.RunningState()}");
                    system.Stop();
                    Console.WriteLine($"Stopped; run state: {system.RunningState()}");
                    system.Disconnect();
                    Console.WriteLine("Disconnected");
                    return 0;
                }
                catch (GoRequestException e)
                {
                    Console.WriteLine($"{e.Message}: status {e.Response?.Status}");
                    return 1;
                }
                catch (GoChannelException e)
                {
                    Console.WriteLine(e.Message);
                    return 1;
                }
            }
        }
    }
}
