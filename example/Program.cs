/*
 * Connects to a system's control port with GoSystem and prints its run state. It switches quick
 * edit on and back off, looks up the path of one sensor, and then starts the system. Next it reads
 * one data set from the data port with GoGdpClient and prints the graphics in it. Last it stops
 * the system and disconnects. The data client is opened after Start, on the same address, with the
 * port that GdpPort reports. Request and channel failures end the run with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GoPxLSdk;
using GoPxLSdk.GoGdpMsg;

namespace Example
{
    /// <summary>
    /// Runs a system's jobs through GoSystem: run state, quick edit, data port, sensor path, start,
    /// one data set received with GoGdpClient, and stop. Arguments: address, control port, serial
    /// number.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A malformed address throws here, before the try, so neither catch below handles it.
            // With no arguments the run uses the loopback address, port 3600 and the default
            // serial number.
            var address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
            var port = args.Length > 1 ? ushort.Parse(args[1]) : (ushort)3600;
            var serialNumber = args.Length > 2 ? args[2] : "181630";

            // The using disposes system on every way out of the block, including the early returns
            // in the catch blocks.
            using (var system = new GoSystem(address, port))
            {
                try
                {
                    system.Connect();
                    Console.WriteLine($"Connected to {address}:{port}");
                    Console.WriteLine($"Run state: {system.RunningState()}");
                    Console.WriteLine($"Quick edit enabled: {system.QuickEditEnabled()}");
                    // Quick edit ends up disabled whatever its state was before, because
                    // DisableQuickEdit follows unconditionally.
                    system.EnableQuickEdit();
                    Console.WriteLine($"Quick edit enabled: {system.QuickEditEnabled()}");
                    system.DisableQuickEdit();
                    Console.WriteLine($"Data port: {system.GdpPort()}");
                    var sensorPath = system.SensorPath(serialNumber);
                    // An empty path is reported as no sensor having that serial number; the run
                    // goes on to Start either way.
                    Console.WriteLine(sensorPath == ""
                        ? $"No sensor has serial number {serialNumber}"
                        : $"Sensor {serialNumber}: {sensorPath}");
                    system.Start();
                    Console.WriteLine($"Started; run state: {system.RunningState()}");
                    using (var data = new GoGdpClient())
                    {
                        // GdpPort is asked again here rather than reusing the value printed
                        // earlier.
                        data.Connect(address, system.GdpPort());
                        // ReceiveData returns only the messages of one data set, up to the first
                        // whose IsLastMsg is true, within its default 20000 ms timeout. So this
                        // loop ends after one data set and does not stream. A timeout throws
                        // GoChannelException, which the catch below turns into exit code 1 without
                        // calling Stop.
                        foreach (var message in data.ReceiveData())
                        {
                            Console.WriteLine($"Message {message.Type}, data set {message.DataSetId}");
                            // GoGdpClient.Create builds only GoGdpRendering and skips all other
                            // types, so this test matches every message that ReceiveData returns.
                            if (message is GoGdpRendering rendering)
                            {
                                PrintGraphics(rendering.Graphics);
                            }
                        }
                    }
                    system.Stop();
                    Console.WriteLine($"Stopped; run state: {system.RunningState()}");
                    system.Disconnect();
                    Console.WriteLine("Disconnected");
                    return 0;
                }
                catch (GoRequestException e)
                {
                    // Response may be null, and then the status prints as empty text.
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

        /// <summary>
        /// Prints each kind of graphic in a fixed order, one line per item; a kind with no items
        /// prints nothing. Colors are shown as eight hex digits, so 255 prints as 0x000000FF.
        /// </summary>
        private static void PrintGraphics(GoGdpGraphics graphics)
        {
            foreach (var set in graphics.PointSet)
            {
                Console.WriteLine($"  Point set: size {set.Size}, color 0x{set.Color:X8}, points {Points(set.Points)}");
            }
            foreach (var set in graphics.LineSet)
            {
                Console.WriteLine($"  Line set: width {set.Width}, color 0x{set.Color:X8}, start arrow {set.HasStartPointArrow}, " +
                                  $"end arrow {set.HasEndPointArrow}, points {Points(set.Points)}");
            }
            foreach (var region in graphics.RegionSet)
            {
                // A region of any type other than these three is skipped without output.
                switch (region)
                {
                    case ProfileRegion2d r:
                        Console.WriteLine($"  Region {r.Type}: x {r.X}, z {r.Z}, width {r.Width}, height {r.Height}, angle Y {r.AngleY}");
                        break;
                    case SurfaceRegion2d r:
                        Console.WriteLine($"  Region {r.Type}: x {r.X}, y {r.Y}, width {r.Width}, length {r.Length}, angle Z {r.AngleZ}");
                        break;
                    case Region3d r:
                        Console.WriteLine($"  Region {r.Type}: x {r.X}, y {r.Y}, z {r.Z}, width {r.Width}, length {r.Length}, " +
                                          $"height {r.Height}, angle Z {r.AngleZ}");
                        break;
                }
            }
            foreach (var plane in graphics.PlaneSet)
            {
                Console.WriteLine($"  Plane: distance {plane.Distance}, normal ({plane.Normal})");
            }
            foreach (var ray in graphics.RaySet)
            {
                Console.WriteLine($"  Ray: position ({ray.Position}), direction ({ray.Direction}), width {ray.Width}, color 0x{ray.Color:X8}");
            }
            foreach (var label in graphics.LabelSet)
            {
                Console.WriteLine($"  Label \"{label.Text}\": position ({label.Position}), alignment {label.Alignment}, color 0x{label.Color:X8}");
            }
            foreach (var position in graphics.PositionSet)
            {
                Console.WriteLine($"  Position: ({position.Position}), type {position.Type}");
            }
        }

        /// <summary>
        /// Wraps each point's text in parentheses and joins the results with single spaces, so two
        /// points give "(a) (b)" and no points give an empty string.
        /// </summary>
        private static string Points(IEnumerable<GoPoint3d32f> points)
        {
            return string.Join(" ", points.Select(p => $"({p})"));
        }
    }
}
