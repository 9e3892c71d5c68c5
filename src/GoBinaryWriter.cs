/*
 * Writes binary messages in which a block of bytes is preceded by its byte count, stored as an
 * integer of a chosen width. BeginWrite pushes a section that buffers writes in its own memory
 * stream, and each Write goes to the innermost open section, or to the base stream when none is
 * open. EndWrite pops that section, patches the count into the prefix bytes reserved at its start,
 * and copies the prefix and body into the next section out or into the base stream. Sections are
 * therefore emitted inside-out, and each BeginWrite needs a matching EndWrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GoPxLSdk
{



    internal   class GoBinaryWriter : BinaryWriter
    {
        private readonly Stack<BinaryWriteSection> _sectionStack = new Stack<BinaryWriteSection>();

        /// <summary>
        /// GetBytes adds no byte order mark, so a string is written as exactly its UTF-8 bytes.
        /// </summary>
        private static readonly Encoding _encoding = UTF8Encoding.UTF8;

        public GoBinaryWriter(Stream stream) : base (stream)
        {
        }

        public void BeginWrite<T>(bool includeSize)
        {
            BeginWrite(typeof(T), includeSize);
        }

        /// <summary>
        /// Only short, ushort, int, uint, long and ulong work as prefix types; any other type makes
        /// the section constructor throw NotImplementedException before anything is pushed.
        /// </summary>
        public void BeginWrite(Type type, bool includeSize)
        {
            var section = new BinaryWriteSection(type, includeSize);
            _sectionStack.Push(section);
        }

        public void EndWrite()
        {
            if(_sectionStack.Count == 0)
            {
                throw new InvalidOperationException("No section is in progress. Was BeginWrite called?");
            }

            // The section has to leave the stack before its bytes are written, so that Write below
            // sends them to the enclosing section or the base stream instead of back into itself.
            var section = _sectionStack.Pop();

            section.Flush();
            // Fills the reserved prefix with the count and leaves the section's stream position at
            // its end.
            section.WriteLength();

            // Data holds the prefix and the body together. For example, an int section with 10
            // body bytes and includeSize false adds 14 bytes here, and the first four of them hold
            // 10.
            Write(section.Data);

            section.Close();
            section.Dispose();
        }

        /// <summary>
        /// Typed as BinaryWriter, so calls land on BinaryWriter's own Write overloads, which write
        /// to that writer's stream. The overloads declared here hide those overloads rather than
        /// override them, so the call does not come back through this class.
        /// </summary>
        BinaryWriter GetSection() => _sectionStack.Count > 0 ? _sectionStack.Peek() : this;

        /// <summary>
        /// Stored as one byte: 1 for true, 0 for false.
        /// </summary>
        public void Write(bool value)
        {
            var byteValue = value ? (byte)1 : (byte)0;
            GetSection().Write(byteValue);
        }

        public void Write(byte value)
        {
            GetSection().Write(value);
        }

        public void Write(sbyte value)
        {
            GetSection().Write(value);
        }

        public void Write(byte[] buffer)
        {
            GetSection().Write(buffer);
        }

        public void Write(byte[] buffer, int index, int count)
        {
            GetSection().Write(buffer, index, count);
        }

        public void Write(char ch)
        {
            GetSection().Write(ch);
        }

        public void Write(char[] chars)
        {
            GetSection().Write(chars);
        }
        public void Write(char[] chars, int index, int count)
        {
            GetSection().Write(chars, index, count);
        }

        public void Write(double value)
        {
            GetSection().Write(value);
        }

        public void Write(decimal value)
        {
            GetSection().Write(value);
        }

        public void Write(short value)
        {
            GetSection().Write(value);
        }

        public void Write(ushort value)
        {
            GetSection().Write(value);
        }

        public void Write(int value)
        {
            GetSection().Write(value);
        }

        public void Write(uint value)
        {
            GetSection().Write(value);
        }

        public void Write(long value)
        {
            GetSection().Write(value);
        }

        public void Write(ulong value)
        {
            GetSection().Write(value);
        }

        public void Write(float value)
        {
            GetSection().Write(value);
        }

        /// <summary>
        /// Strings default to null-terminated UTF-8 instead of BinaryWriter's length-prefixed form.
        /// </summary>
        public void Write(string value)
        {
            Write(value, true);
        }

        /// <summary>
        /// Writes the string as UTF-8, optionally followed by a null terminator.
        /// </summary>
        public void Write(string value, bool nullTerminate)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            byte[] data = _encoding.GetBytes(value);
            GetSection().Write(data);

            // An empty string writes only the zero byte when terminated, and nothing at all when
            // it is not.
            if (nullTerminate)
            {
                GetSection().Write((byte)0);
            }
        }


        /// <summary>
        /// A section is itself a writer over a private memory stream whose first bytes are reserved
        /// for the count.
        /// </summary>
        class BinaryWriteSection : GoBinaryWriter
        {
            public bool IncludeSize { get; }
            public Type Type { get; }
            /// <summary>
            /// The prefix is counted only when IncludeSize is set. For example, a uint section with
            /// 16 body bytes has a stream length of 20 and reports 20 with IncludeSize, or 16
            /// without it.
            /// </summary>
            public long Length { get { return BaseStream.Length - (IncludeSize ? 0 : SizeOfType(this)); } }
            /// <summary>
            /// ToArray returns every byte written, whatever the current position is.
            /// </summary>
            public byte[] Data => ((MemoryStream)BaseStream).ToArray();

            public BinaryWriteSection(Type type, bool includeSize) : base(new MemoryStream())
            {
                Type = type;
                IncludeSize = includeSize;

                // Leaves room for the prefix, so body writes start just after it; the length is
                // set as well, so a section with no body still holds its prefix.
                BaseStream.SetLength(SizeOfType(this));
                BaseStream.Seek(SizeOfType(this), SeekOrigin.Begin);
            }

            /// <summary>
            /// Byte width of the prefix for the section's type.
            /// </summary>
            static int SizeOfType(BinaryWriteSection section)
            {
                if(section.Type == typeof(short))
                {
                    return sizeof(short);
                }
                else if(section.Type == typeof(ushort))
                {
                    return sizeof(ushort);
                }
                else if(section.Type == typeof(int))
                {
                    return sizeof(int);
                }
                else if(section.Type == typeof(uint))
                {
                    return sizeof(uint);
                }
                else if(section.Type == typeof(long))
                {
                    return sizeof(long);
                }
                else if(section.Type == typeof(ulong))
                {
                    return sizeof(ulong);
                }

                throw new NotImplementedException();
            }

            /// <summary>
            /// Length is cast to the prefix type. In an unchecked context a value too large for
            /// that type keeps only its low-order bits, so 70000 written as ushort becomes 4464.
            /// </summary>
            public void WriteLength()
            {
                // Saved so that the finally block can return the stream to its end, even when the
                // type check throws.
                var curPosition = (int)BaseStream.Position;

                // The prefix sits at offset 0, where the constructor reserved it.
                Seek(0, SeekOrigin.Begin);

                try
                {
                    // The section's own section stack is empty, so these writes go straight to its
                    // memory stream and overwrite the reserved bytes.
                    if (Type == typeof(short))
                    {
                        Write((short)Length);
                    }
                    else if (Type == typeof(ushort))
                    {
                        Write((ushort)Length);
                    }
                    else if (Type == typeof(int))
                    {
                        Write((int)Length);
                    }
                    else if (Type == typeof(uint))
                    {
                        Write((uint)Length);
                    }
                    else if (Type == typeof(long))
                    {
                        Write((long)Length);
                    }
                    else if (Type == typeof(ulong))
                    {
                        Write((ulong)Length);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
                finally
                {
                    Seek(curPosition, SeekOrigin.Begin);
                }
            }
        }
    }
}
