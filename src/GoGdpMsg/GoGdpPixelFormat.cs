/*
 * Describes pixel formats as integer codes and derives facts about them from those codes.
 * FormatType holds two families. One is a small native set numbered 0 through 6. The other is
 * packed codes, built by OR-ing a colour flag (bits 24 and up), a bits-per-pixel count (bits 16 to
 * 23) and a sequence number (low 16 bits). PixelBits looks up native depths in a fixed table and
 * reads packed depths from bits 16 to 23. PixelBytes divides that count by eight, IsNative tells
 * the two families apart by magnitude, and ToString maps each named code to text.
 */
namespace GoPxLSdk.GoGdpMsg
{
    public static class GoGdpPixelFormat
    {
        #region Enums
        /// <summary>
        /// Flags sit at bit 24 (Mono) and bit 25 (Color), above the size field in bits 16 to 23 and
        /// the sequence number in the low 16 bits. Because the three parts never overlap, OR-ing
        /// them loses nothing.
        /// </summary>
        public enum ColorType
        {
            Mono = 0x01000000,  /* indicates monochrome/greyscale format */
            Color = 0x02000000,  /* indicates color format                */
        }


        /// <summary>
        /// Each packed member is colour flag | PixelSize | sequence number. The sequence number
        /// keeps codes distinct where flag and size agree: Mono10 and Mono12 both carry Mono and 16
        /// bits and differ only in 0x0003 versus 0x0005.
        /// </summary>
        public enum FormatType
        {
            /// <summary>
            /// Zero is the no-format code: PixelBits gives 0 for it, and ToString names it Null
            /// rather than Null_Format.
            /// </summary>
            Null_Format = 0x00000000,

            /// <summary>
            /// Native codes carry no flag or size bits, so their bit depth cannot be read from the
            /// value itself and PixelBits must list each of them explicitly.
            /// </summary>
            Greyscale_8BPP = 0x00000001,
            CFA_8BPP = 0x00000002,
            BGRX_8BPC = 0x00000003,     /* Only valid for memory             */
            Greyscale_1BPP = 0x00000004,
            Greyscale_16BPP = 0x00000005,
            BGR_8BPC = 0x00000006,      /* Only valid for memory */

            /// <summary>
            /// Worked example: Mono8 = 0x01000000 | 0x00080000 | 0x0001 = 0x01080001, and bits 16
            /// to 23 of that value give 0x08, i.e. 8 bits per pixel.
            /// </summary>
            Mono8 = (int)ColorType.Mono | (int)PixelSize.Size_8_Bit | 0x0001,
            /// <summary>
            /// Mono10 is tagged with the 16-bit size, so PixelBits reports 16 for it. The packed
            /// Mono10p below carries the 10-bit size and reports 10.
            /// </summary>
            Mono10 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0003,
            Mono10p = (int)ColorType.Mono | (int)PixelSize.Size_10_Bit | 0x0046,
            Mono12 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0005,
            Mono12Packed = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0006,
            Mono12p = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0047,
            Mono14 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0025,
            Mono16 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0007,
            /// <summary>
            /// The Bayer codes carry the Mono flag, so any test of the colour bits groups them with
            /// the greyscale formats.
            /// </summary>
            BayerGR8 = (int)ColorType.Mono | (int)PixelSize.Size_8_Bit | 0x0008,
            BayerRG8 = (int)ColorType.Mono | (int)PixelSize.Size_8_Bit | 0x0009,
            BayerGB8 = (int)ColorType.Mono | (int)PixelSize.Size_8_Bit | 0x000A,
            BayerBG8 = (int)ColorType.Mono | (int)PixelSize.Size_8_Bit | 0x000B,
            BayerGR10 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x000C,
            BayerRG10 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x000D,
            BayerGB10 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x000E,
            BayerBG10 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x000F,
            BayerGR12 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0010,
            BayerRG12 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0011,
            BayerGB12 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0012,
            BayerBG12 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0013,
            BayerGR12Packed = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x002A,
            BayerRG12Packed = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x002B,
            BayerGB12Packed = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x002C,
            BayerBG12Packed = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x002D,
            /// <summary>
            /// The packed 10-bit Bayer sequence numbers do not follow channel order (GR 0x56, RG
            /// 0x58, GB 0x54, BG 0x52). The low 16 bits therefore cannot be computed from the
            /// colour order and must be taken from this table.
            /// </summary>
            BayerGR10p = (int)ColorType.Mono | (int)PixelSize.Size_10_Bit | 0x0056,
            BayerRG10p = (int)ColorType.Mono | (int)PixelSize.Size_10_Bit | 0x0058,
            BayerGB10p = (int)ColorType.Mono | (int)PixelSize.Size_10_Bit | 0x0054,
            BayerBG10p = (int)ColorType.Mono | (int)PixelSize.Size_10_Bit | 0x0052,
            BayerGR12p = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0057,
            BayerRG12p = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0059,
            BayerGB12p = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0055,
            BayerGR16 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x002E,
            BayerRG16 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x002F,
            BayerGB16 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0030,
            BayerBG16 = (int)ColorType.Mono | (int)PixelSize.Size_16_Bit | 0x0031,
            BayerBG12p = (int)ColorType.Mono | (int)PixelSize.Size_12_Bit | 0x0053,
            /// <summary>
            /// Colour codes use the 0x02000000 flag. Rgb8 = 0x02180014, whose size byte 0x18 gives
            /// 24 bits per pixel.
            /// </summary>
            Rgb8 = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x0014,
            Bgr8 = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x0015,
            Rgb10 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x0018,
            Bgr10 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x0019,
            Rgb12 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x001A,
            Bgr12 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x001B,
            Rgb14 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x005E,
            Bgr14 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x004A,
            Rgb16 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x0033,
            Bgr16 = (int)ColorType.Color | (int)PixelSize.Size_48_Bit | 0x004B,
            Rgba8 = (int)ColorType.Color | (int)PixelSize.Size_32_Bit | 0x0016,
            Bgra8 = (int)ColorType.Color | (int)PixelSize.Size_32_Bit | 0x0017,
            Rgba10 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x005F,
            Bgra10 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x004C,
            Rgba12 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x0061,
            Bgra12 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x004E,
            Rgba14 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x0063,
            Bgra14 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x0050,
            Rgba16 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x0064,
            Bgra16 = (int)ColorType.Color | (int)PixelSize.Size_64_Bit | 0x0051,
            /// <summary>
            /// YUV and YCbCr codes use sizes of 12, 16 or 24 bits, so PixelBytes returns 1.5, 2 or
            /// 3 for them.
            /// </summary>
            Yuv411 = (int)ColorType.Color | (int)PixelSize.Size_12_Bit | 0x001E,
            Yuv422 = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x001F,
            Yuv444 = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x0020,
            Yuv422_8 = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x0032,
            YCbCr8_CbYCr = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x003A,
            YCbCr422_8 = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x003B,
            YCbCr411_8 = (int)ColorType.Color | (int)PixelSize.Size_12_Bit | 0x005A,
            YCbCr411_8_CbYYCrYY = (int)ColorType.Color | (int)PixelSize.Size_12_Bit | 0x003C,
            YCbCr601_8_CbYCr = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x003D,
            YCbCr601_422_8 = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x003E,
            YCbCr601_411_8_CbYYCrYY = (int)ColorType.Color | (int)PixelSize.Size_12_Bit | 0x003F,
            YCbCr709_8_CbYCr = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x0040,
            YCbCr709_422_8 = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x0041,
            YCbCr709_411_8_CbYYCrYY = (int)ColorType.Color | (int)PixelSize.Size_12_Bit | 0x0042,
            YCbCr422_8_CbYCrY = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x0043,
            YCbCr601_422_8_CbYCrY = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x0044,
            YCbCr709_422_8_CbYCrY = (int)ColorType.Color | (int)PixelSize.Size_16_Bit | 0x0045,
            /// <summary>
            /// YCbCr8 = 0x02000000 | 0x00180000 | 0x005B = 0x0218005B, read back by PixelBits as 24
            /// bits.
            /// </summary>
            YCbCr8 = (int)ColorType.Color | (int)PixelSize.Size_24_Bit | 0x005B,
        }

        /// <summary>
        /// Each size value is a bit count shifted left by 16, so 0x000C0000 is 12 &lt;&lt; 16.
        /// PixelBits undoes the shift and masks to eight bits, so any count up to 255 round-trips.
        /// </summary>
        public enum PixelSize
        {
            Size_8_Bit = 0x00080000,
            Size_10_Bit = 0x000A0000,
            Size_12_Bit = 0x000C0000,
            Size_14_Bit = 0x000E0000,
            Size_16_Bit = 0x00100000,
            Size_24_Bit = 0x00180000,
            Size_32_Bit = 0x00200000,
            Size_48_Bit = 0x00300000,
            Size_64_Bit = 0x00400000
        }

        #endregion
        #region Methods


        /// <summary>
        /// Returns the number of bits used for the pixel format of a given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static uint PixelBits(FormatType type) 
        {
            // Native codes are matched first because their upper bits are zero and the bit-field
            // extraction in default would give 0 for them. Every other code falls through to
            // default.
            switch (type)
            {
                case FormatType.Null_Format:
                    return 0;
                case FormatType.Greyscale_8BPP:
                case FormatType.CFA_8BPP:
                    return 8;
                case FormatType.BGRX_8BPC:
                    return 32;
                // This is the only nonzero depth under eight bits, so PixelBytes returns the
                // fraction 0.125 for it.
                case FormatType.Greyscale_1BPP:
                    return 1;
                case FormatType.Greyscale_16BPP:
                    return 16;
                case FormatType.BGR_8BPC:
                    return 24;
                default:
                    // The shift drops the sequence number and the mask drops the colour flag. For
                    // Mono12Packed, 0x010C0006 >> 16 = 0x010C, and & 0xFF = 0x0C = 12. A value
                    // with no size bits, such as an unlisted small integer, yields 0.
                    return ((uint) type >> 0x10) & 0xFF;
            }
        }


        /// <summary>
        /// Returns the number of bytes used for the pixel format of a given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static double PixelBytes(FormatType type)
        {
            // Dividing by 8.0 keeps the fraction for sub-byte and packed depths. Greyscale_1BPP
            // gives 0.125, Mono10p 1.25 and Mono12Packed 1.5, while Null_Format and codes without
            // size bits give 0.
            return PixelBits(type) / 8.0;
        }


        /// <summary>
        /// Returns true if type is in the native format set, false otherwise.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsNative(FormatType type)
        {
            // Unsigned comparison makes BGR_8BPC (6) the cutoff, so any value from 0 through 6
            // counts as native. Every packed code is at least 0x01000000, and a negative integer
            // cast to FormatType becomes a large unsigned value, so both return false.
            return (uint)type <= (uint)FormatType.BGR_8BPC;
        }



        /// <summary>
        /// As a member of a static class this cannot override object.ToString, so it must be called
        /// as GoGdpPixelFormat.ToString(type). Calling ToString() on a FormatType value uses the
        /// enum's own member name, which gives Null_Format rather than Null for zero.
        /// </summary>
        public static string ToString(FormatType type)
        {
            // Each returned name matches its member name except Null_Format, which becomes Null. A
            // new FormatType member needs its own case here or it prints as UNKNOWN.
            switch (type)
            {
                case FormatType.Null_Format:
                    return "Null";
                case FormatType.Greyscale_8BPP:
                    return "Greyscale_8BPP";
                case FormatType.CFA_8BPP:
                    return "CFA_8BPP";
                case FormatType.BGRX_8BPC:
                    return "BGRX_8BPC";
                case FormatType.Greyscale_1BPP:
                    return "Greyscale_1BPP";
                case FormatType.Greyscale_16BPP:
                    return "Greyscale_16BPP";
                case FormatType.BGR_8BPC:
                    return "BGR_8BPC";
                case FormatType.Mono8:
                    return "Mono8";
                case FormatType.Mono10:
                    return "Mono10";
                case FormatType.Mono10p:
                    return "Mono10p";
                case FormatType.Mono12:
                    return "Mono12";
                case FormatType.Mono12Packed:
                    return "Mono12Packed";
                case FormatType.Mono12p:
                    return "Mono12p";
                case FormatType.Mono14:
                    return "Mono14";
                case FormatType.Mono16:
                    return "Mono16";
                case FormatType.BayerGR8:
                    return "BayerGR8";
                case FormatType.BayerRG8:
                    return "BayerRG8";
                case FormatType.BayerGB8:
                    return "BayerGB8";
                case FormatType.BayerBG8:
                    return "BayerBG8";
                case FormatType.BayerGR10:
                    return "BayerGR10";
                case FormatType.BayerRG10:
                    return "BayerRG10";
                case FormatType.BayerGB10:
                    return "BayerGB10";
                case FormatType.BayerBG10:
                    return "BayerBG10";
                case FormatType.BayerGR12:
                    return "BayerGR12";
                case FormatType.BayerRG12:
                    return "BayerRG12";
                case FormatType.BayerGB12:
                    return "BayerGB12";
                case FormatType.BayerBG12:
                    return "BayerBG12";
                case FormatType.BayerGR12Packed:
                    return "BayerGR12Packed";
                case FormatType.BayerRG12Packed:
                    return "BayerRG12Packed";
                case FormatType.BayerGB12Packed:
                    return "BayerGB12Packed";
                case FormatType.BayerBG12Packed:
                    return "BayerBG12Packed";
                case FormatType.BayerGR10p:
                    return "BayerGR10p";
                case FormatType.BayerRG10p:
                    return "BayerRG10p";
                case FormatType.BayerGB10p:
                    return "BayerGB10p";
                case FormatType.BayerBG10p:
                    return "BayerBG10p";
                case FormatType.BayerGR12p:
                    return "BayerGR12p";
                case FormatType.BayerRG12p:
                    return "BayerRG12p";
                case FormatType.BayerGB12p:
                    return "BayerGB12p";
                case FormatType.BayerBG12p:
                    return "BayerBG12p";
                case FormatType.BayerGR16:
                    return "BayerGR16";
                case FormatType.BayerRG16:
                    return "BayerRG16";
                case FormatType.BayerGB16:
                    return "BayerGB16";
                case FormatType.BayerBG16:
                    return "BayerBG16";
                case FormatType.Rgb8:
                    return "Rgb8";
                case FormatType.Bgr8:
                    return "Bgr8";
                case FormatType.Rgb10:
                    return "Rgb10";
                case FormatType.Bgr10:
                    return "Bgr10";
                case FormatType.Rgb12:
                    return "Rgb12";
                case FormatType.Bgr12:
                    return "Bgr12";
                case FormatType.Rgb14:
                    return "Rgb14";
                case FormatType.Bgr14:
                    return "Bgr14";
                case FormatType.Rgb16:
                    return "Rgb16";
                case FormatType.Bgr16:
                    return "Bgr16";
                case FormatType.Rgba8:
                    return "Rgba8";
                case FormatType.Bgra8:
                    return "Bgra8";
                case FormatType.Rgba10:
                    return "Rgba10";
                case FormatType.Bgra10:
                    return "Bgra10";
                case FormatType.Rgba12:
                    return "Rgba12";
                case FormatType.Bgra12:
                    return "Bgra12";
                case FormatType.Rgba14:
                    return "Rgba14";
                case FormatType.Bgra14:
                    return "Bgra14";
                case FormatType.Rgba16:
                    return "Rgba16";
                case FormatType.Bgra16:
                    return "Bgra16";
                case FormatType.Yuv411:
                    return "Yuv411";
                case FormatType.Yuv422:
                    return "Yuv422";
                case FormatType.Yuv444:
                    return "Yuv444";
                case FormatType.Yuv422_8:
                    return "Yuv422_8";
                case FormatType.YCbCr8_CbYCr:
                    return "YCbCr8_CbYCr";
                case FormatType.YCbCr422_8:
                    return "YCbCr422_8";
                case FormatType.YCbCr411_8_CbYYCrYY:
                    return "YCbCr411_8_CbYYCrYY";
                case FormatType.YCbCr601_8_CbYCr:
                    return "YCbCr601_8_CbYCr";
                case FormatType.YCbCr601_422_8:
                    return "YCbCr601_422_8";
                case FormatType.YCbCr601_411_8_CbYYCrYY:
                    return "YCbCr601_411_8_CbYYCrYY";
                case FormatType.YCbCr709_8_CbYCr:
                    return "YCbCr709_8_CbYCr";
                case FormatType.YCbCr709_422_8:
                    return "YCbCr709_422_8";
                case FormatType.YCbCr709_411_8_CbYYCrYY:
                    return "YCbCr709_411_8_CbYYCrYY";
                case FormatType.YCbCr422_8_CbYCrY:
                    return "YCbCr422_8_CbYCrY";
                case FormatType.YCbCr601_422_8_CbYCrY:
                    return "YCbCr601_422_8_CbYCrY";
                case FormatType.YCbCr709_422_8_CbYCrY:
                    return "YCbCr709_422_8_CbYCrY";
                case FormatType.YCbCr411_8:
                    return "YCbCr411_8";
                case FormatType.YCbCr8:
                    return "YCbCr8";
                // Reached for integers cast to FormatType that match no listed member, for example
                // (FormatType)7, which IsNative still reports as native.
                default:
                    return "UNKNOWN";
            }
        }

        #endregion
    }
}
