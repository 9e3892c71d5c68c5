using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GoPxLSdk
{
    /// <summary>
    /// Wraps BinaryReader with a stack of open sections; while one is open, every typed read checks
    /// and charges its byte budget first and throws rather than read past the section's Size.
    /// </summary>
    internal class GoBinaryReader : BinaryReader
    {
        /// <summary>
        /// 4 MiB; ReadBytes never asks the base stream for more than MaxBufferSize bytes in one
        /// call.
        /// </summary>
        private const int MAX_READ_BUFFER_SIZE = 4194304;
        public int MaxBufferSize { get; set; } = MAX_READ_BUFFER_SIZE;

        // MaxBodyBufferSize caps the section body read by ReadSectionRemainingBytesAsStream.
        // Default 1 GiB.
        public long MaxBodyBufferSize { get; set; } = 1024L * 1024L * 1024L;

        private readonly System.Collections.Generic.Stack<ReadSection> _sectionStack = new System.Collections.Generic.Stack<ReadSection>();
        private byte[] _skipBuffer;

        // Scratch buffer reused by ReadSectionRemainingBytesAsStream for section body bounding.
        // Grows with the high-water mark of observed body sizes and is released by ReleaseBodyBuffer.
        private byte[] _bodyBuffer;

        public GoBinaryReader(Stream input) : base(input)
        {
        }

        public bool IsReadCompleted
        {
            get
            {
                var section = GetSection();
                // With no open section, completion means the stream position has reached the
                // stream length, so this needs a seekable stream.
                return section != null ? section.Read == section.Size : BaseStream.Position >= BaseStream.Length;
            }
        }

        public void BeginRead<T>(bool includeSize)
        {
            BeginRead(typeof(T), includeSize);
        }

        /// <summary>
        /// Reads the size prefix in the given type through this class's own readers, so an
        /// enclosing section is charged for the prefix before the new section is pushed.
        /// </summary>
        public void BeginRead(Type type, bool includeSize)
        {
            long size;

            if (type == typeof(byte))
            {
                size = ReadByte();
            }
            else if (type == typeof(ushort))
            {
                size = ReadUInt16();
            }
            else if (type == typeof(uint))
            {
                size = ReadUInt32();
            }
            else if (type == typeof(ulong))
            {
                size = (long)ReadUInt64();
            }
            else if (type == typeof(sbyte))
            {
                size = ReadSByte();
            }
            else if (type == typeof(short))
            {
                size = ReadInt16();
            }
            else if (type == typeof(int))
            {
                size = ReadInt32();
            }
            else if (type == typeof(long))
            {
                size = ReadInt64();
            }
            else if (type == typeof(float))
            {
                // Float and double prefixes are truncated toward zero when cast to long, so 12.9
                // gives a size of 12.
                size = (long)ReadSingle();
            }
            else if (type == typeof(double))
            {
                size = (long)ReadDouble();
            }
            else
            {
                throw new NotImplementedException();
            }

            int read = 0;
            // Marshal.SizeOf gives the unmanaged size, which for these primitive types equals the
            // prefix byte count, such as 4 for uint.
            int headerSize = Marshal.SizeOf(type);

            // When the size includes its own prefix, the prefix counts as already read; a uint
            // prefix of 20 then leaves 16 body bytes.
            if (includeSize)
            {
                read = headerSize;
            }

            // HeaderSize is the part of Size that is the prefix, so none without includeSize.
            _sectionStack.Push(new ReadSection { HeaderSize = includeSize ? headerSize : 0, Size = size, Read = read });
        }

        /// <summary>
        /// Ends the current buffer section for reading, ensuring that the stream is advanced
        /// to the next section, accounting for any bits that may have been missed during reading.
        /// </summary>
        /// <param name="exceptionIfDataRemaining">Setting to true will cause an exception if data is left in the current section.</param>
        public void EndRead(bool exceptionIfDataRemaining = false)
        {
            // Sections must be closed in the same nested order they were opened; any call beyond
            // the matching BeginRead throws here.
            if (_sectionStack.Count == 0)
            {
                throw new Exception("EndRead was called, but no section is open for reading. Was BeginRead called?");
            }

            ReadSection section = _sectionStack.Pop();

            long remaining = section.Size - section.Read;
            if (remaining > 0)
            {
                // The check runs only after the section is popped, so the reader has already left
                // that section when this throws.
                if (exceptionIfDataRemaining)
                {
                    throw new Exception("EndRead was called, but there was still data remaining to be read in the section");
                }

                // One 1 KiB skip buffer is allocated lazily and reused by every later EndRead.
                _skipBuffer = _skipBuffer ?? new byte[1024];

                while (remaining > 0)
                {
                    // Skipped bytes go straight to BaseStream, so they are not charged to the
                    // outer section; the adjustment below charges the whole inner section instead.
                    int numRead = BaseStream.Read(_skipBuffer, 0, (int)Math.Min(remaining, _skipBuffer.Length));
                    // A truncated stream ends the skip quietly instead of throwing.
                    if (numRead == 0)
                    {
                        // end of stream
                        break;
                    }
                    remaining -= numRead;
                }
            }

            if (_sectionStack.Count > 0)
            {
                // Update outer section's read to account for the header and the size of the section we just finished.
                var existing = _sectionStack.Peek();
                // The inner prefix was already charged to the outer section when BeginRead read
                // it, so only the body is added. With includeSize, Size already counts the prefix
                // and HeaderSize is subtracted; for example a uint prefix of 20 adds 16. Without
                // includeSize HeaderSize is 0 and the whole Size is added.
                existing.Read += section.Size - section.HeaderSize;
            }
        }

        internal ReadSection GetSection()
        {
            return _sectionStack.Count > 0 ? _sectionStack.Peek() : null;
        }

        /// <summary>
        /// Any nonzero byte is read as true, and the read goes through the section-checked
        /// ReadByte.
        /// </summary>
        public override bool ReadBoolean()
        {
            return ReadBool();
        }

        public bool ReadBool()
        {
            return ReadByte() > 0;
        }

        /// <summary>
        /// The budget for both coordinates is checked and charged once, and base readers are then
        /// used so the section is not charged a second time.
        /// </summary>
        public GoPoint16s ReadGoPoint16s()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(short) * 2;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            short x = base.ReadInt16();
            short y = base.ReadInt16();
            return new GoPoint16s(x, y);
        }

        public GoPoint64f ReadGoPoint64f()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(double) * 2;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            double x = base.ReadDouble();
            double y = base.ReadDouble();
            return new GoPoint64f(x, y);
        }

        internal GoPoint3d16s ReadGoPoint3d16s()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(short) * 3;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            short x = base.ReadInt16();
            short y = base.ReadInt16();
            short z = base.ReadInt16();
            return new GoPoint3d16s(x, y, z);
        }

        internal GoPoint3d32f ReadGoPoint3d32f()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(float) * 3;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            float x = base.ReadSingle();
            float y = base.ReadSingle();
            float z = base.ReadSingle();
            return new GoPoint3d32f(x, y, z);
        }

        public GoPoint3d64f ReadGoPoint3d64f()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(double) * 3;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            double x = base.ReadDouble();
            double y = base.ReadDouble();
            double z = base.ReadDouble();
            return new GoPoint3d64f(x, y, z);
        }

        /// <summary>
        /// Reads chars until a NUL char and returns the text without the NUL; an immediate NUL
        /// gives an empty string.
        /// </summary>
        public override string ReadString()
        {
            ReadSection section = GetSection();
            // Without an open section, int.MaxValue stands in for an unlimited budget.
            long remainingBytesInSection = int.MaxValue;
            if (section != null)
            {
                remainingBytesInSection = section.Size - section.Read;
            }

            // Each char, the zero terminator too, is charged one byte.
            int bytesPerChar = sizeof(byte);
            StringBuilder sb = new StringBuilder();
            // This counter drops by one before each char is read and throws once it goes
            // negative; each char is charged one byte to the section whatever its encoded size.
            remainingBytesInSection -= bytesPerChar; // Take the byte of the char about to be read
            if (remainingBytesInSection < 0)
            {
                throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
            }
            // base.ReadChar is used so the section is charged by the explicit Read += 1 lines
            // rather than by sizeof(char).
            char ch = base.ReadChar();
            if (section != null)
            {
                section.Read += 1;    // Account for the read
            }
            while (ch != '\0')
            {
                // Record the character we just read
                sb.Append(ch);

                remainingBytesInSection -= bytesPerChar;// Take the byte of the next character
                if (remainingBytesInSection < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                ch = base.ReadChar();
                if (section != null)
                {
                    section.Read += 1;    // Account for the read
                }
            }
            return sb.ToString();
        }

        public override byte ReadByte()
        {
            ReadSection section = GetSection();
            if ( section != null)
            {
                int requiredBytes = sizeof(byte);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadByte();
        }

        public override sbyte ReadSByte()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(sbyte);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadSByte();
        }

        /// <summary>
        /// As in ReadChars and ReadString, the char is charged one byte, its UTF-8 size when it is
        /// ASCII.
        /// </summary>
        public override char ReadChar()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(byte);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadChar();
        }

        public override short ReadInt16()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(short);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadInt16();
        }

        public override int ReadInt32()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(int);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadInt32();
        }

        public override long ReadInt64()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(long);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadInt64();
        }

        public override ushort ReadUInt16()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(ushort);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadUInt16();
        }

        public override uint ReadUInt32()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(uint);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadUInt32();
        }

        public override ulong ReadUInt64()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(ulong);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadUInt64();
        }

        public override float ReadSingle()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(float);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadSingle();
        }

        public override double ReadDouble()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(double);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadDouble();
        }

        public override decimal ReadDecimal()
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = sizeof(decimal);
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException(null, "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadDecimal();
        }

        /// <summary>
        /// Count is charged to the section before the read, even if the base read then returns
        /// fewer items.
        /// </summary>
        public override int Read(char[] buffer, int index, int count)
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = count;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException("count", "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.Read(buffer, index, count);
        }

        public override char[] ReadChars(int count)
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = count;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException("count", "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.ReadChars(count);
        }

        public override int Read(byte[] buffer, int index, int count)
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = count;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException("count", "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            return base.Read(buffer, index, count);
        }

        /// <summary>
        /// Unlike base.ReadBytes, this throws EndOfStreamException on a short stream instead of
        /// returning a shorter array.
        /// </summary>
        public override byte[] ReadBytes(int count)
        {
            ReadSection section = GetSection();
            if (section != null)
            {
                int requiredBytes = count;
                if (section.Read + requiredBytes > section.Size)
                {
                    throw new ArgumentOutOfRangeException("count", "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += requiredBytes;
            }

            byte[] data = new byte[count];
            int totalRead = 0;
            while (totalRead < count)
            {
                // Each chunk is capped at MaxBufferSize, so a 10 MiB request with the default cap
                // takes at least three base reads.
                int numRead = base.Read(data, totalRead, Math.Min(count - totalRead, MaxBufferSize));
                if (numRead == 0)
                {
                    throw new EndOfStreamException("Attempted to read past the end of the stream.");
                }
                totalRead += numRead;
            }

            return data;
        }

        // ReadInto fills the first `byteCount` bytes of `destination` with the next bytes from the
        // underlying stream, advancing the stream position by the same amount and accounting for
        // the byte budget of any open read section. `byteCount` must be at most
        // `Buffer.ByteLength(destination)`.
        //
        // When the underlying BaseStream is a MemoryStream whose buffer is publicly visible, the
        // implementation blits directly from the visible buffer with Buffer.BlockCopy, bypassing
        // the per-element overhead of BinaryReader.ReadInt16/etc. and the per-chunk allocation
        // performed by BinaryReader.ReadBytes. Otherwise it falls back to chunked
        // BinaryReader.Read into a 64 KiB array buffer.
        internal void ReadInto(Array destination, int byteCount)
        {
            // Buffer.ByteLength throws if destination is not an array of primitives.
            if (byteCount > Buffer.ByteLength(destination))
            {
                throw new ArgumentOutOfRangeException(nameof(byteCount), "byteCount exceeds the size of destination.");
            }

            ReadSection section = GetSection();
            if (section != null)
            {
                if (section.Read + byteCount > section.Size)
                {
                    throw new ArgumentOutOfRangeException(nameof(byteCount), "Attempted to read data that exceeds the available open section of the reader.");
                }
                section.Read += byteCount;
            }

            // TryGetBuffer succeeds only when the MemoryStream was built with a publicly visible
            // buffer.
            if (BaseStream is MemoryStream ms && ms.TryGetBuffer(out ArraySegment<byte> visibleBuffer))
            {
                // The bounds check comes before BlockCopy so a short stream throws
                // EndOfStreamException and not a copy error; the section budget was already
                // charged above.
                if (ms.Position + byteCount > ms.Length)
                {
                    throw new EndOfStreamException("Attempted to read past the end of the stream.");
                }
                // Setting ms.Position moves the stream directly. That stays consistent because
                // BinaryReader reads from BaseStream on every call and keeps no read-ahead for
                // these reads.
                Buffer.BlockCopy(visibleBuffer.Array, visibleBuffer.Offset + (int)ms.Position, destination, 0, byteCount);
                ms.Position += byteCount;
                return;
            }

            const int chunkSize = 64 * 1024;
            // The pool may return an array larger than requested; want is limited by chunk.Length,
            // and the pooled array is returned even when a read throws.
            byte[] chunk = ArrayPool<byte>.Shared.Rent(Math.Min(byteCount, chunkSize));
            try
            {
                int totalRead = 0;
                while (totalRead < byteCount)
                {
                    int want = Math.Min(byteCount - totalRead, chunk.Length);
                    int numRead = base.Read(chunk, 0, want);
                    if (numRead == 0)
                    {
                        throw new EndOfStreamException("Attempted to read past the end of the stream.");
                    }
                    Buffer.BlockCopy(chunk, 0, destination, totalRead, numRead);
                    totalRead += numRead;
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(chunk);
            }
        }

        // ReadSectionRemainingBytesAsStream reads the remainder of the current read section into an
        // internally-owned scratch buffer (grown to the high water mark in 64 KiB steps) wrapped by a
        // read-only, publicly visible MemoryStream. The section is fully consumed at the byte budget
        // level and the buffer holds the consumed bytes. Without an open section it throws.
        //
        // The underlying stream's position advances by exactly the bytes consumed, so a subsequent
        // EndRead behaves as if the section had been drained by per-element reads.
        //
        // The returned MemoryStream is only valid until the next call into ReadSectionRemainingBytesAsStream
        // or ReleaseBodyBuffer; callers must read or copy from it before yielding to other code paths
        // that may reuse the scratch buffer.
        internal MemoryStream ReadSectionRemainingBytesAsStream()
        {
            ReadSection section = GetSection();
            if (section == null)
            {
                throw new InvalidOperationException("Attempted to read data without open section.");
            }

            // A negative count means the section was overdrawn; it is rejected before the cast to
            // int.
            long bytesLeft = section.BytesLeftToRead();
            if (bytesLeft < 0)
            {
                throw new ArgumentOutOfRangeException(null, $"Section reports {bytesLeft} remaining bytes, which is not a valid size.");
            }
            // The int.MaxValue test keeps the cast below exact even if MaxBodyBufferSize is raised
            // above 2 GiB.
            if (bytesLeft > MaxBodyBufferSize || bytesLeft > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(null, $"Section reports {bytesLeft} remaining bytes, exceeding MaxBodyBufferSize ({MaxBodyBufferSize}).");
            }
            int remaining = (int)bytesLeft;

            // Drain the section's byte budget so a subsequent EndRead does not skip further
            // bytes in the underlying stream.
            section.Read = section.Size;

            if (_bodyBuffer == null || _bodyBuffer.Length < remaining)
            {
                const int chunkSize = 64 * 1024;
                // Rounds up to a whole number of 64 KiB chunks; 100000 bytes become 131072. The
                // buffer only grows, so smaller later bodies reuse it.
                long target = ((remaining + (long)chunkSize - 1) / chunkSize) * chunkSize;
                _bodyBuffer = new byte[(int)Math.Min(target, int.MaxValue)];
            }

            int totalRead = 0;
            while (totalRead < remaining)
            {
                // base.Read is used because the budget was already drained above, and the
                // section-checked Read would throw.
                int numRead = base.Read(_bodyBuffer, totalRead, remaining - totalRead);
                if (numRead == 0)
                {
                    throw new EndOfStreamException("Attempted to read past the end of the stream.");
                }
                totalRead += numRead;
            }

            // The stream is limited to remaining bytes; bytes past that come from earlier, larger
            // bodies.
            return new MemoryStream(_bodyBuffer, 0, remaining, writable: false, publiclyVisible: true);
        }

        // ReleaseBodyBuffer drops the body scratch buffer so it can be garbage-collected; the next
        // read will repopulate it as needed.
        internal void ReleaseBodyBuffer()
        {
            _bodyBuffer = null;
        }

        /// <summary>
        /// Reads a number of bytes from the underlying stream as an array of shorts. This does
        /// not correct for endianness, i.e, it blits the data directly.
        /// </summary>
        /// <param name="count">The number of shorts to read.</param>
        /// <returns>Array of shorts populated with data</returns>
        public short[] ReadInt16Array(int count)
        {
            // The count * sizeof(short) product is not checked for overflow; with a negative count
            // the array constructor throws first.
            var shortArray = new short[count];
            ReadInto(shortArray, count * sizeof(short));
            return shortArray;
        }

        /// <summary>
        /// Mutable on purpose: the stack holds references, so charges made through GetSection
        /// change the open section in place.
        /// </summary>
        internal class ReadSection
        {
            #region Properties
            public long Size { get; set; }
            public long Read { get; set; }
            public long HeaderSize { get; set; }
            public long BytesLeftToRead() { return Size - Read; }
            #endregion
        }
    }
}
