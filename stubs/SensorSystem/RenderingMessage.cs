// Part of the stand-in for the sensor system (see Program.cs): not the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SensorSystem
{
    /// <summary>
    /// Writes one Rendering data message from the "rendering" entry of the resource file: a section
    /// with a uint size that counts itself, holding the message type, the common header and the
    /// graphics, each item in its own ushort-sized section as the library reads it.
    /// </summary>
    public static class RenderingMessage
    {
        private const ushort RenderingType = 70;

        /// <summary>
        /// The library's RegionType values, and each type's fields in the order it reads them.
        /// </summary>
        private static readonly Dictionary<string, (byte Type, string[] Fields)> RegionLayouts = new Dictionary<string, (byte, string[])>
        {
            ["ProfileRegion2d"] = (0, new[] { "x", "z", "width", "height", "angleY" }),
            ["Region3d"] = (1, new[] { "x", "y", "z", "width", "length", "height", "angleZ" }),
            ["SurfaceRegion2d"] = (2, new[] { "x", "y", "width", "length", "angleZ" }),
        };

        public static byte[] Write(JObject rendering, ulong dataSetId)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            Section(w, true, m =>
            {
                m.Write(RenderingType);
                Section(m, true, h =>
                {
                    h.Write((byte)0);   // space type
                    h.Write(false);     // no transform
                    h.Write(false);     // no bounding box
                    h.Write(1u);        // arrayed count
                    h.Write(0u);        // arrayed index
                    Text(h, "Rendering");
                    Text(h, "Stamp");
                    h.Write(dataSetId);
                    h.Write(true);      // last message of the data set
                    h.Write((ushort)0); // GdpId
                });
                WriteGraphics(m, rendering);
            });
            return stream.ToArray();
        }

        private static void WriteGraphics(BinaryWriter m, JObject rendering)
        {
            var kinds = new[] { "pointSets", "lineSets", "regions", "planes", "rays", "labels", "positions" };
            Section(m, false, c =>
            {
                foreach (var kind in kinds)
                {
                    c.Write((ushort)Items(rendering, kind).Count);
                }
            });

            foreach (var set in Items(rendering, "pointSets"))
            {
                Section(m, false, s => { s.Write((float)set["size"]); s.Write((uint)set["color"]); s.Write((ushort)((JArray)set["points"]).Count); });
                Points(m, set["points"]);
            }
            foreach (var set in Items(rendering, "lineSets"))
            {
                Section(m, false, s =>
                {
                    s.Write((float)set["width"]);
                    s.Write((uint)set["color"]);
                    s.Write((bool)set["startArrow"]);
                    s.Write((bool)set["endArrow"]);
                    s.Write((ushort)((JArray)set["points"]).Count);
                });
                Points(m, set["points"]);
            }
            foreach (var region in Items(rendering, "regions"))
            {
                var layout = RegionLayouts[(string)region["type"]];
                m.Write(layout.Type);
                Section(m, false, s => { foreach (var field in layout.Fields) s.Write((double)region[field]); });
            }
            foreach (var plane in Items(rendering, "planes"))
            {
                Section(m, false, s => { s.Write((float)plane["distance"]); Vector(s, plane["normal"], false); });
            }
            foreach (var ray in Items(rendering, "rays"))
            {
                Section(m, false, s =>
                {
                    Vector(s, ray["position"], false);
                    Vector(s, ray["direction"], false);
                    s.Write((float)ray["width"]);
                    s.Write((uint)ray["color"]);
                });
            }
            foreach (var label in Items(rendering, "labels"))
            {
                Section(m, false, s =>
                {
                    Text(s, (string)label["text"]);
                    Vector(s, label["position"], true);
                    s.Write((int)label["alignment"]);
                    s.Write((uint)label["color"]);
                });
            }
            foreach (var position in Items(rendering, "positions"))
            {
                Section(m, false, s => { Vector(s, position["position"], true); s.Write((byte)position["type"]); });
            }
        }

        private static JArray Items(JObject rendering, string kind)
        {
            return rendering?[kind] as JArray ?? new JArray();
        }

        private static void Points(BinaryWriter w, JToken points)
        {
            foreach (var point in points)
            {
                Vector(w, point, false);
            }
        }

        private static void Vector(BinaryWriter w, JToken xyz, bool asDouble)
        {
            foreach (var value in xyz)
            {
                if (asDouble) w.Write((double)value); else w.Write((float)value);
            }
        }

        private static void Text(BinaryWriter w, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        /// <summary>
        /// Writes what body writes behind its size, a uint or a ushort that counts itself.
        /// </summary>
        private static void Section(BinaryWriter w, bool uintSize, Action<BinaryWriter> body)
        {
            var stream = new MemoryStream();
            var section = new BinaryWriter(stream);
            body(section);
            section.Flush();
            if (uintSize) w.Write((uint)(stream.Length + sizeof(uint))); else w.Write((ushort)(stream.Length + sizeof(ushort)));
            w.Write(stream.ToArray());
        }
    }
}
