/*
 * These tests cover the GDP message layer: pixel format lookups, a full rendering message, and the
 * length-prefixed sections that GoBinaryWriter and GoBinaryReader share. Rendering builds the
 * message byte by byte using the helpers Section, Text, Floats and Doubles. One test reads it back
 * whole through GoGdpRendering.Deserialize and checks a field of each graphics kind. Another reads
 * a version cut short inside a section and expects a throw. The last test writes nested sections
 * directly and reads them back, which pins down how a section's length prefix is counted.
 */
using System;
using System.IO;
using System.Text;
using GoPxLSdk.GoGdpMsg;
using Xunit;
using static GoPxLSdk.GoGdpMsg.GoGdpPixelFormat;

namespace GoPxLSdk.Tests
{
    public class GdpMsgTests
    {
        [Fact]
        public void PixelFormatSizesAndNames()
        {
            Assert.Equal(8u, PixelBits(FormatType.Greyscale_8BPP));
            Assert.Equal(12u, PixelBits(FormatType.Mono12p));
            Assert.Equal(16u, PixelBits(FormatType.BayerRG16));
            Assert.Equal(64u, PixelBits(FormatType.Rgba16));
            // Fractional byte sizes come from bits over eight: one bit is 0.125 bytes and a 12-bit
            // packed pixel is 1.5 bytes.
            Assert.Equal(0.125, PixelBytes(FormatType.Greyscale_1BPP));
            Assert.Equal(1.5, PixelBytes(FormatType.Mono12Packed));
            Assert.True(IsNative(FormatType.BGR_8BPC));
            Assert.False(IsNative(FormatType.Mono8));
            Assert.Equal("Null", GoGdpPixelFormat.ToString(FormatType.Null_Format));
            Assert.Equal("YCbCr8", GoGdpPixelFormat.ToString(FormatType.YCbCr8));
            // A value that ToString has no name for gives UNKNOWN rather than throwing.
            Assert.Equal("UNKNOWN", GoGdpPixelFormat.ToString((FormatType)0x7));
        }

        /// <summary>
        /// With true, the ushort prefix counts its own two bytes as well as the body, as
        /// SectionsAreChargedWhatTheirReadsTake checks.
        /// </summary>
        private static void Section(GoBinaryWriter w, Action body)
        {
            w.BeginWrite<ushort>(true);
            body();
            w.EndWrite();
        }

        private static void Text(GoBinaryWriter w, string text)
        {
            // The prefix holds the UTF-8 byte count, not the character count, so "Surface" gets 7.
            w.Write((ushort)Encoding.UTF8.GetByteCount(text));
            // Passing false writes no terminator, so the reader relies on the preceding count
            // alone.
            w.Write(text, false);
        }

        private static void Floats(GoBinaryWriter w, params float[] values)
        {
            foreach (var v in values) w.Write(v);
        }

        private static void Doubles(GoBinaryWriter w, params double[] values)
        {
            foreach (var v in values) w.Write(v);
        }

        /// <summary>
        /// A rendering message as the data port sends it, with each graphics kind once (labels
        /// twice) and a point set header that writeShortPointSet cuts before its point count.
        /// </summary>
        internal static byte[] Rendering(bool writeShortPointSet = false)
        {
            var stream = new MemoryStream();
            var w = new GoBinaryWriter(stream);
            // The header is a uint-prefixed section that counts itself, closed by EndWrite after
            // GdpId.
            w.BeginWrite<uint>(true);
            w.Write((byte)2);
            w.Write(true);
            // These twelve floats are three rows of four, and the test reads YT as the eighth
            // value, 20.
            Floats(w, 1, 0, 0, 10, 0, 1, 0, 20, 0, 0, 1, 30);
            w.Write(true);
            // This is the bounding box, and Height comes out as its sixth float, 6.
            Floats(w, -1, -2, -3, 4, 5, 6);
            // The test expects these two words to give ArrayedDims of { 1 }.
            w.Write(1u);
            w.Write(0u);
            Text(w, "Surface");
            Text(w, "Stamp");
            w.Write(7UL);
            w.Write(true);
            w.Write((ushort)5);
            w.EndWrite();

            // Counts per graphics kind, in the order their blocks follow: 1 point set, 1 line set,
            // 3 regions, 1 plane, 1 ray, 2 labels and 1 position.
            Section(w, () => { foreach (var count in new ushort[] { 1, 1, 3, 1, 1, 2, 1 }) w.Write(count); });
            // The point count belongs inside this section, so leaving it out makes the reader run
            // past the section's end.
            Section(w, () => { w.Write(2.5f); w.Write(0xFF00FF00u); if (!writeShortPointSet) w.Write((ushort)2); });
            // The points follow their section unprefixed, so Points[1] is (4, 5, 6).
            Floats(w, 1, 2, 3, 4, 5, 6);
            Section(w, () => { w.Write(1.5f); w.Write(0xFFu); w.Write(true); w.Write(false); w.Write((ushort)1); });
            Floats(w, 7, 8, 9);
            // Each region has its type byte outside its section, and the reader picks the layout
            // from it.
            w.Write((byte)RegionType.ProfileRegion2d);
            Section(w, () => Doubles(w, 1, 2, 3, 4, 5));
            w.Write((byte)RegionType.Region3d);
            Section(w, () => Doubles(w, 1, 2, 3, 4, 5, 6, 7));
            w.Write((byte)RegionType.SurfaceRegion2d);
            // The values are written in reverse so that X, the first value, reads as 5 and cannot
            // pass by matching position.
            Section(w, () => Doubles(w, 5, 4, 3, 2, 1));
            Section(w, () => Floats(w, 12, 0, 0, 1));
            Section(w, () => { Floats(w, 1, 2, 3, 0, 1, 0, 0.5f); w.Write(0xABu); });
            Section(w, () => { Text(w, "Edge"); Doubles(w, 1, 2, 3); w.Write((int)GoLabel.AlignmentType.TOP_LEFT); w.Write(0x123u); });
            // This section holds only text and position, which exercises the early-ending label
            // case checked in the test.
            Section(w, () => { Text(w, "Bare"); Doubles(w, 4, 5, 6); });
            Section(w, () => { Doubles(w, 9, 8, 7); w.Write((byte)3); });
            return stream.ToArray();
        }

        [Fact]
        public void RenderingIsReadWithHeaderAndEveryGraphicsKind()
        {
            var reader = new GoBinaryReader(new MemoryStream(Rendering()));
            var rendering = new GoGdpRendering();
            rendering.Deserialize(reader);
            // IsReadCompleted confirms that the reader consumed every byte, so no block was
            // skipped or over-read.
            Assert.True(reader.IsReadCompleted);

            Assert.Equal(MessageType.Rendering, rendering.Type);
            Assert.Equal(20, rendering.Transform.YT);
            Assert.Equal(6, rendering.BoundingBox.Height);
            Assert.Equal("Surface", rendering.DataSourceId);
            Assert.Equal("Stamp", rendering.StampSourceId);
            Assert.Equal(7UL, rendering.DataSetId);
            Assert.True(rendering.IsLastMsg);
            Assert.Equal(5, rendering.GdpId);
            Assert.Equal(new uint[] { 1 }, rendering.ArrayedDims);

            // The At indexes follow write order, so RegionAt(2) is the SurfaceRegion2d block.
            var g = rendering.Graphics;
            Assert.Equal(2.5f, g.PointSetAt(0).Size);
            Assert.Equal(0xFF00FF00u, g.PointSetAt(0).Color);
            Assert.Equal(new GoPoint3d32f(4, 5, 6), g.PointSetAt(0).Points[1]);
            Assert.True(g.LineSetAt(0).HasStartPointArrow);
            Assert.Equal(new GoPoint3d32f(7, 8, 9), g.LineSetAt(0).Points[0]);
            Assert.Equal(5, ((ProfileRegion2d)g.RegionAt(0)).AngleY);
            Assert.Equal(7, ((Region3d)g.RegionAt(1)).AngleZ);
            Assert.Equal(5, ((SurfaceRegion2d)g.RegionAt(2)).X);
            Assert.Equal(12, g.PlaneAt(0).Distance);
            Assert.Equal(0xABu, g.RayAt(0).Color);
            Assert.Equal("Edge", g.LabelAt(0).Text);
            Assert.Equal(GoLabel.AlignmentType.TOP_LEFT, g.LabelAt(0).Alignment);
            // A label block that ends after its position keeps the defaults.
            Assert.Equal(GoLabel.AlignmentType.CENTRE, g.LabelAt(1).Alignment);
            Assert.Equal(0u, g.LabelAt(1).Color);
            Assert.Equal(3, g.PositionAt(0).Type);
        }

        [Fact]
        public void ReadingPastASectionThrows()
        {
            var reader = new GoBinaryReader(new MemoryStream(Rendering(writeShortPointSet: true)));
            // The short point set header makes reading its count cross the section bound, which
            // throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => new GoGdpRendering().Deserialize(reader));
        }

        [Fact]
        public void SectionsAreChargedWhatTheirReadsTake()
        {
            var stream = new MemoryStream();
            var w = new GoBinaryWriter(stream);
            w.BeginWrite<ushort>(true);
            w.EndWrite();
            w.BeginWrite<ushort>(false);
            w.EndWrite();
            // An empty self-counting section stores 2 and an empty body-only section stores 0,
            // each as a little-endian ushort.
            Assert.Equal(new byte[] { 2, 0, 0, 0 }, stream.ToArray());

            w.BeginWrite<ushort>(true);
            // The inner section counts only its body of three shorts, while the outer one counts
            // its own prefix too.
            w.BeginWrite<ushort>(false);
            w.Write((short)1); w.Write((short)2); w.Write((short)3);
            w.EndWrite();
            w.Write('a');
            w.Write("bc");
            w.EndWrite();
            w.BeginWrite<ushort>(true);
            w.Write("de", false);
            w.EndWrite();
            // This "f" sits after the last section so that bytes exist past its end, and the later
            // throw comes from the section bound rather than from running out of stream.
            w.Write("f");

            // The reader starts past the four bytes of the two empty sections.
            var reader = new GoBinaryReader(new MemoryStream(stream.ToArray(), 4, (int)stream.Length - 4));
            // The reader's BeginRead flags must match those used when writing, or the lengths are
            // misread.
            reader.BeginRead<ushort>(true);
            reader.BeginRead<ushort>(false);
            Assert.Equal(new GoPoint3d16s(1, 2, 3), reader.ReadGoPoint3d16s());
            reader.EndRead();
            Assert.Equal('a', reader.ReadChar());
            Assert.Equal("bc", reader.ReadString());
            Assert.True(reader.IsReadCompleted);
            reader.EndRead(true);
            // A string with no terminator before its section's end is not read past it.
            reader.BeginRead<ushort>(true);
            // ReadString looks for a terminator, and "de" has none within its section.
            Assert.Throws<ArgumentOutOfRangeException>(() => reader.ReadString());
        }
    }
}
