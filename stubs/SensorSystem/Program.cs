// A stand-in for the sensor system's control service, for running the library on this machine.
// It is not the device: it answers the requests that GoSystem and GoRestClient send, from the
// resources in a JSON file, on 127.0.0.1 only, and serves rendering data sets on the data port.
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SensorSystem
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var controlPort = args.Length > 0 ? int.Parse(args[0]) : 3600;
            var resourceFile = args.Length > 1 ? args[1] : "stubs/SensorSystem/system.json";

            var server = new SensorSystemServer(JObject.Parse(File.ReadAllText(resourceFile)));
            server.Start(controlPort);
            Console.WriteLine($"Stand-in sensor system: control port {server.ControlPort} on 127.0.0.1, resources from {resourceFile}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
