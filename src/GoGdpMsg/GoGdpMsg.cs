/*
 * Reads and exposes the fields shared by every Gdp message. The message type is fixed at
 * construction, and all other values are kept in a nested CommonAttributes instance. The
 * constructor sets neutral defaults, and Deserialize then overwrites them from a binary stream in
 * a set order, reading the optional transform and bounding box only when their flags are set. The
 * trailing arrayed rank and dimensions are read only if bytes remain. Otherwise a one-dimensional
 * shape is derived from ArrayedCount. The public read-only properties pass through to these
 * attributes.
 */
using System.Collections.Generic;
using System.Linq;

namespace GoPxLSdk.GoGdpMsg
{
    // Base class for all Gdp messages.
    public abstract class GoGdpMsg
    {
        /// <summary>
        /// Set only by the constructor; Deserialize neither reads nor changes it.
        /// </summary>
        private readonly MessageType _msgType;

        protected internal CommonAttributes Attributes { get; } = new CommonAttributes();

        protected GoGdpMsg(MessageType type = MessageType.NullType)
        {
            _msgType = type;
            Attributes.SpaceType = 0;
            Attributes.HasTransform = false;
            Attributes.HasBoundingBox = false;
            Attributes.ArrayedCount = 0;
            Attributes.ArrayedIndex = 0;
            Attributes.DataSetId = 0;
            Attributes.IsLastMsg = false;
            // GdpId starts as the null value from Def.NullType until Deserialize reads one from
            // the stream.
            Attributes.GdpId = Def.NullType<ushort>();
        }

        internal virtual void Deserialize(GoBinaryReader serializer)
        {
            // All common fields are read between BeginRead and EndRead, and the finally ensures
            // EndRead runs even when a read throws partway.
            serializer.BeginRead<uint>(true);
            try
            {
                Attributes.SpaceType = serializer.ReadByte();
                Attributes.HasTransform = serializer.ReadBool();
                // When the flag is false no transform bytes are read, and Transform keeps its
                // previous object, which starts as a default GoGdpTransform rather than null.
                if (Attributes.HasTransform)
                {
                    Attributes.Transform = new GoGdpTransform();
                    Attributes.Transform.Deserialize(serializer);
                }
                Attributes.HasBoundingBox = serializer.ReadBool();
                // The same rule holds for the bounding box: with the flag false no box values are
                // read, and BoundingBox keeps its default all-zero box.
                if (Attributes.HasBoundingBox)
                {
                    Attributes.BoundingBox = new GoGdpBoundingBox();
                    Attributes.BoundingBox.Deserialize(serializer);
                }
                Attributes.ArrayedCount = serializer.ReadUInt32();
                Attributes.ArrayedIndex = serializer.ReadUInt32();

                ushort stringLength;
                // Each string is stored after a 16-bit length, and that length is passed to
                // Utils.ReadText to read the text.
                stringLength = serializer.ReadUInt16();
                Attributes.DataSourceId = Utils.ReadText(serializer, stringLength);

                stringLength = serializer.ReadUInt16();
                Attributes.StampSourceId = Utils.ReadText(serializer, stringLength);

                Attributes.DataSetId = serializer.ReadUInt64();
                Attributes.IsLastMsg = serializer.ReadBool();

                Attributes.GdpId = serializer.ReadUInt16();

                // IsReadCompleted tells whether bytes are left in the group; extra bytes carry a
                // rank byte and one 32-bit size per dimension. For example, rank 2 with sizes 4
                // and 3 reads 1 + 2 × 4 = 9 more bytes and gives ArrayedDims [4, 3], while rank 0
                // gives an empty list.
                if (!serializer.IsReadCompleted)
                {
                    // Read arrayed rank and dims
                    byte arrayedRank = serializer.ReadByte();
                    var arrayedDims = new List<uint>(arrayedRank);
                    for (byte i = 0; i < arrayedRank; ++i)
                    {
                        arrayedDims.Add(serializer.ReadUInt32());
                    }

                    Attributes.ArrayedRank = arrayedRank;
                    Attributes.ArrayedDims = arrayedDims;
                }
                else
                {
                    // with signalled arrayed count
                    Attributes.ArrayedRank = 1;
                    // With no trailing bytes, an ArrayedCount of 5 becomes rank 1 with ArrayedDims
                    // [5], and a count of 0 gives [0].
                    Attributes.ArrayedDims = new List<uint> { Attributes.ArrayedCount };
                }
            }
            finally
            {
                serializer.EndRead(false);
            }
        }

        public MessageType Type
        {
            get { return _msgType; }
        }
        public string DataSourceId
        {
            get { return Attributes.DataSourceId; }
        }
        public string StampSourceId
        {
            get { return Attributes.StampSourceId; }
        }
        public byte SpaceType
        {
            get { return Attributes.SpaceType; }
        }
        public bool HasTransform
        {
            get { return Attributes.HasTransform; }
        }
        /// <summary>
        /// Transform and BoundingBox return an object even when the matching Has flag is false, so
        /// the flag, not a null test, tells whether the value came from the stream.
        /// </summary>
        public GoGdpTransform Transform
        {
            get { return Attributes.Transform; }
        }
        public uint ArrayedCount
        {
            get { return Attributes.ArrayedCount; }
        }
        public uint ArrayedIndex
        {
            get { return Attributes.ArrayedIndex; }
        }
        public byte ArrayedRank
        {
            get { return Attributes.ArrayedRank; }
        }
        public IReadOnlyList<uint> ArrayedDims
        {
            get { return Attributes.ArrayedDims; }
        }
        public bool HasBoundingBox
        {
            get { return Attributes.HasBoundingBox; }
        }
        public GoGdpBoundingBox BoundingBox
        {
            get { return Attributes.BoundingBox; }
        }
        public ulong DataSetId
        {
            get { return Attributes.DataSetId; }
        }
        public bool IsLastMsg
        {
            get { return Attributes.IsLastMsg; }
        }
        public ushort GdpId
        {
            get { return Attributes.GdpId; }
        }

        // CommonAttributes class holds the common member variables. 
        protected internal class CommonAttributes
        {
            public byte SpaceType { get; set; }
            public bool HasTransform { get; set; }
            public GoGdpTransform Transform { get; set; } = new GoGdpTransform();
            public bool HasBoundingBox { get; set; }
            public GoGdpBoundingBox BoundingBox { get; set; } = new GoGdpBoundingBox();

            /// <summary>
            /// Count of separate messages in current sequence.
            /// <para>Zero is interpreted like one, which means that messages is not
            /// a part of large sequence of messages.</para>
            /// </summary>
            public uint ArrayedCount { get; set; }
            /// <summary>
            /// Zero based index of current message in current sequence.
            /// </summary>
            public uint ArrayedIndex { get; set; }
            /// <summary>
            /// Rank of the current sequence. Zero and one means 1-rank (single messages).
            /// </summary>
            public byte ArrayedRank { get; set; } = 1;
            /// <summary>
            /// Size of each dimension of the sequence. List size is equal to
            /// arrayed rank.
            /// </summary>
            public IReadOnlyList<uint> ArrayedDims { get; set; } = new List<uint> { 0 };
            public string DataSourceId { get; set; }
            public string StampSourceId { get; set; }
            public ulong DataSetId { get; set; }
            public bool IsLastMsg { get; set; }
            public ushort GdpId { get; set; }

            public override bool Equals(object obj)
            {
                var attributes = obj as CommonAttributes;
                // attributes != null is a reference test because CommonAttributes defines no ==
                // operator, while BoundingBox uses the box's value-based ==. ArrayedDims must
                // match element by element in order, so [4, 3] and [3, 4] differ.
                return attributes != null &&
                       SpaceType == attributes.SpaceType &&
                       HasTransform == attributes.HasTransform &&
                       Transform == attributes.Transform &&
                       HasBoundingBox == attributes.HasBoundingBox &&
                       BoundingBox == attributes.BoundingBox &&
                       ArrayedCount == attributes.ArrayedCount &&
                       ArrayedIndex == attributes.ArrayedIndex &&
                       ArrayedRank == attributes.ArrayedRank &&
                       ArrayedDims.SequenceEqual(attributes.ArrayedDims) &&
                       DataSourceId == attributes.DataSourceId &&
                       StampSourceId == attributes.StampSourceId &&
                       DataSetId == attributes.DataSetId &&
                       IsLastMsg == attributes.IsLastMsg &&
                       GdpId == attributes.GdpId;
            }

            public override int GetHashCode()
            {
                // ArrayedDims is left out of the hash. Equal attributes still hash equally, but
                // attributes that differ only in dimensions can share a hash code.
                var hashCode = 219206630;
                hashCode = hashCode * -1521134295 + SpaceType.GetHashCode();
                hashCode = hashCode * -1521134295 + HasTransform.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<GoGdpTransform>.Default.GetHashCode(Transform);
                hashCode = hashCode * -1521134295 + HasBoundingBox.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<GoGdpBoundingBox>.Default.GetHashCode(BoundingBox);
                hashCode = hashCode * -1521134295 + ArrayedCount.GetHashCode();
                hashCode = hashCode * -1521134295 + ArrayedIndex.GetHashCode();
                hashCode = hashCode * -1521134295 + ArrayedRank.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DataSourceId);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(StampSourceId);
                hashCode = hashCode * -1521134295 + DataSetId.GetHashCode();
                hashCode = hashCode * -1521134295 + IsLastMsg.GetHashCode();
                hashCode = hashCode * -1521134295 + GdpId.GetHashCode();
                return hashCode;
            }
        }
    }
}
