using System;
using System.Collections.Generic;
using System.Linq;

namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// Base class for every message. The shared header values are kept in Attributes and exposed
    /// here as read-only properties.
    /// </summary>
    public abstract class GoGdpMsg
    {
        private readonly MessageType _msgType;

        public MessageType Type => _msgType;

        public string DataSourceId { get => Attributes.DataSourceId; }
        public string StampSourceId { get => Attributes.StampSourceId; }

        public byte SpaceType { get => Attributes.SpaceType; }

        public bool HasTransform { get => Attributes.HasTransform; }

        public GoGdpTransform Transform { get => Attributes.Transform; }

        public uint ArrayedCount { get => Attributes.ArrayedCount; }
        public uint ArrayedIndex { get => Attributes.ArrayedIndex; }

        public byte ArrayedRank { get => Attributes.ArrayedRank; }

        public IReadOnlyList<uint> ArrayedDims { get => Attributes.ArrayedDims; }

        public bool HasBoundingBox { get => Attributes.HasBoundingBox; }

        public GoGdpBoundingBox BoundingBox { get => Attributes.BoundingBox; }

        public ulong DataSetId { get => Attributes.DataSetId; }

        public bool IsLastMsg { get => Attributes.IsLastMsg; }

        public ushort GdpId { get => Attributes.GdpId; }

        protected internal CommonAttributes Attributes { get; } = new CommonAttributes();

        protected GoGdpMsg(MessageType type = MessageType.NullType)
        {
            _msgType = type;

            // Initialize attributes to its default values
            Attributes.SpaceType = 0;
            Attributes.HasTransform = false;
            Attributes.HasBoundingBox = false;
            Attributes.ArrayedCount = 0;
            Attributes.ArrayedIndex = 0;
            Attributes.DataSetId = 0;
            Attributes.IsLastMsg = false;
            // GdpId starts as the null value of ushort, so it can be told apart from a real id
            // until a header has been read.
            Attributes.GdpId = Def.NullType<ushort>();
        }

        internal virtual void Deserialize(GoBinaryReader serializer)
        {
            // The common header is a block with a uint length prefix. EndRead in the finally
            // clause closes the block even if a read fails partway through.
            serializer.BeginRead<uint>(true);

            try
            {
                Attributes.SpaceType = serializer.ReadByte();
                Attributes.HasTransform = serializer.ReadBool();

                // The transform and the bounding box are present on the wire only when their flag
                // byte is set. When a flag is clear, the previously held object is kept and not
                // reset.
                if (Attributes.HasTransform)
                {
                    Attributes.Transform = new GoGdpTransform();
                    Attributes.Transform.Deserialize(serializer);
                }

                Attributes.HasBoundingBox = serializer.ReadBool();

                if (Attributes.HasBoundingBox)
                {
                    Attributes.BoundingBox = new GoGdpBoundingBox();
                    Attributes.BoundingBox.Deserialize(serializer);
                }

                Attributes.ArrayedCount = serializer.ReadUInt32();
                Attributes.ArrayedIndex = serializer.ReadUInt32();

                // read data source id string
                ushort len = serializer.ReadUInt16();
                Attributes.DataSourceId = Utils.ReadText(serializer, len);

                // read source string id
                len = serializer.ReadUInt16();
                Attributes.StampSourceId = Utils.ReadText(serializer, len);

                Attributes.DataSetId = serializer.ReadUInt64();
                Attributes.IsLastMsg = serializer.ReadBool();
                Attributes.GdpId = serializer.ReadUInt16();

                // Version 2 (GdpMesh): add arrayedDims + rank
                if (!serializer.IsReadCompleted)
                {
                    var arrayedRank = serializer.ReadByte();
                    var arrayedDims = new List<uint>((int)arrayedRank);

                    for (byte i = 0; i < arrayedRank; ++i)
                    {
                        arrayedDims.Add(serializer.ReadUInt32());
                    }
                    Attributes.ArrayedRank = arrayedRank;
                    Attributes.ArrayedDims = arrayedDims;
                }
                else // version 1 -> these two are invalid, assume 1-d, count of all
                {
                    // For an older header that has none of these extra fields, the array is
                    // treated as one dimension whose size is ArrayedCount. For example, a count of
                    // 12 becomes rank 1 with dims [12].
                    Attributes.ArrayedRank = 1;
                    Attributes.ArrayedDims = new List<uint>{ Attributes.ArrayedCount };
                }
            }
            finally
            {
                serializer.EndRead();
            }
        }

        // This struct is holding all common attributes which can be copied
        // when multiple instances of the GDP item type are sent.
        protected internal class CommonAttributes
        {
            public byte SpaceType { get; set; }

            public bool HasTransform { get; set; }

            public GoGdpTransform Transform { get; set; } = new GoGdpTransform();

            public bool HasBoundingBox { get; set; }

            public GoGdpBoundingBox BoundingBox { get; set; } = new GoGdpBoundingBox();

            public uint ArrayedCount { get; set; }

            public uint ArrayedIndex { get; set; }

            public byte ArrayedRank { get; set; } = 1;

            public IReadOnlyList<uint> ArrayedDims { get; set; } = new List<uint>{0};

            public string DataSourceId { get; set; }

            public string StampSourceId { get; set; }

            public ulong DataSetId { get; set; }

            public bool IsLastMsg { get; set; }

            public ushort GdpId { get; set; }

			public override bool Equals(object obj)
			{
                var attributes = obj as CommonAttributes;

				// Transform and BoundingBox are compared with ==, which calls the left side's
				// Equals, so a null Transform or BoundingBox on this object throws.
				return attributes is object &&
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

			/// <summary>
			/// ArrayedDims is compared by sequence in Equals but left out of the hash, which is
			/// allowed because equal objects still get equal hashes.
			/// </summary>
			public override int GetHashCode()
			{
                int hashCode = 219206630;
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
