using System;
using System.Linq;

namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// GoPlane represents a 3-dimensional plane.
    /// </summary>
    public class GoPlane
    {
        /// <summary>
        /// Gets the distance from the plane to sensor origin.
        /// </summary>
        public float Distance { get; }
        
        /// <summary>
        /// Gets the normal direction of this plane, expressed as a vector pointing to the plane
        /// from the sensor origin at the shortest distance.
        /// </summary>
        public GoPoint3d32f Normal { get; }



        /// <summary>
        /// Initializes a new instance of <see cref="GoPlane"/>.
        /// </summary>
        /// <param name="distance">Distance to plane in mm.</param>
        /// <param name="normalX">Normal vector, X component.</param>
        /// <param name="normalY">Normal vector, Y component.</param>
        /// <param name="normalZ">Normal vector, Z component.</param>
        public GoPlane(float distance, float normalX, float normalY, float normalZ)
            : this(distance, new GoPoint3d32f(normalX, normalY, normalZ))
        {
        }


        /// <summary>
        /// Initializes a new instance of <see cref="GoPlane"/>.
        /// </summary>
        /// <param name="distance">Distance to plane .</param>
        /// <param name="normal">Normal vector describing the orientation of the laser.</param>
        public GoPlane(float distance, GoPoint3d32f normal)
        {
            Distance = distance;
            Normal = normal;
        }


        /// <summary>
        /// Distance comes first in the stream, followed by the three normal components. Swapping
        /// these reads would shift every value by one.
        /// </summary>
        internal GoPlane(GoBinaryReader reader)
        {
            try
            {
                reader.BeginRead<ushort>(true);
                this.Distance = reader.ReadSingle();
                var x = reader.ReadSingle();
                var y = reader.ReadSingle();
                var z = reader.ReadSingle();
                this.Normal = new GoPoint3d32f(x, y, z);
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }


    /// <summary>
    /// GoRay represent a 3D vector (i.e., position and direction).
    /// </summary>
    public class GoRay
    {
        /// <summary>
        /// Gets the 3D position.
        /// </summary>
        public GoPoint3d32f Position { get; }

        /// <summary>
        /// Gets the 3D direction.
        /// </summary>
        public GoPoint3d32f Direction { get; }

        /// <summary>
        /// Gets the width of the ray.
        /// </summary>
        public float Width { get; }

        /// <summary>
        /// Gets the color of the ray.
        /// </summary>
        public uint Color { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="GoRay"/>.
        /// </summary>
        /// <param name="posX">Position X.</param>
        /// <param name="posY">Position Y.</param>
        /// <param name="posZ">Position Z.</param>
        /// <param name="dirX">Direction X.</param>
        /// <param name="dirY">Direction Y.</param>
        /// <param name="dirZ">Direction Z.</param>
        /// <param name="width">Width</param>
        /// <param name="color">Color</param>
        public GoRay(float posX, float posY, float posZ, float dirX, float dirY, float dirZ, float width, uint color)
        : this(new GoPoint3d32f(posX, posY, posZ), new GoPoint3d32f(dirX, dirY, dirZ), width, color)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="GoRay"/>.
        /// </summary>
        /// <param name="position">Ray's position.</param>
        /// <param name="direction">Ray's direction.</param>
        /// <param name="width">Width</param>
        /// <param name="color">Color</param>
        public GoRay(GoPoint3d32f position, GoPoint3d32f direction, float width, uint color)
        {
            Position = position;
            Direction = direction;
            Width = width;
            Color = color;
        }

        /// <summary>
        /// GoRay constructor from a data stream
        /// </summary>
        /// <param name="reader"></param>
        internal GoRay(GoBinaryReader reader)
        {
            // The layout is position (3 floats), direction (3 floats), width (float), then colour
            // (uint32), all inside one length-prefixed block.
            try
            {
                reader.BeginRead<ushort>(true);
                var posX = reader.ReadSingle();
                var posY = reader.ReadSingle();
                var posZ = reader.ReadSingle();
                Position = new GoPoint3d32f(posX, posY, posZ);
                var dirX = reader.ReadSingle();
                var dirY = reader.ReadSingle();
                var dirZ = reader.ReadSingle();
                Direction = new GoPoint3d32f(dirX, dirY, dirZ);
                Width = reader.ReadSingle();
                Color = reader.ReadUInt32();
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }


    /// <summary>
    /// A text label placed at a 3D point. Alignment and colour are optional in the stream.
    /// </summary>
    public class GoLabel
    {
        /// <summary>
        /// GoLabel alignment
        /// </summary>
        public enum AlignmentType
        {
            /// <summary>
            /// LEFT, RIGHT, TOP and BOTTOM are bit flags, and the corner values are their ORs. For
            /// example, TOP_LEFT = 4 | 1 = 5 and BOTTOM_RIGHT = 8 | 2 = 10.
            /// </summary>
            CENTRE = 0,
            LEFT = 1,
            RIGHT = 2,
            TOP = 4,
            BOTTOM = 8,
            TOP_LEFT = 5,
            TOP_RIGHT = 6,
            BOTTOM_LEFT = 9,
            BOTTOM_RIGHT = 10
        };

        /// <summary>
        /// Gets label position
        /// </summary>
        public GoPoint3d64f Position { get; }

        /// <summary>
        /// Gets label text
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets label alignment
        /// </summary>
        public AlignmentType Alignment { get; }

        /// <summary>
        /// Get label color
        /// </summary>
        public uint Color { get; }


        /// <summary>
        /// Initializes a new instance of <see cref="GoLabel"/>.
        /// </summary>
        /// <param name="text">Label's text.</param>
        /// <param name="x">Label's position X.</param>
        /// <param name="y">Label's position Y.</param>
        /// <param name="z">Label's position Z.</param>
        /// <param name="alignment">Label's alignment.</param>
        /// <param name="color">Label's color.</param>
        public GoLabel(string text, double x, double y, double z, AlignmentType? alignment = null, uint? color = null)
        : this(text, new GoPoint3d64f(x, y, z), alignment, color) { }


        /// <summary>
        /// Initializes a new instance of <see cref="GoLabel"/>.
        /// By default, it is using centre alignment and white color.
        /// </summary>
        /// <param name="text">Label's text.</param>
        /// <param name="position">Position of the label.</param>
        /// <param name="alignment">Label's alignment.</param>
        /// <param name="color">Label's color.</param>
        public GoLabel(string text, GoPoint3d64f position, AlignmentType? alignment = null, uint? color = null)
        {
            // Omitted arguments give CENTRE alignment and colour 0xFFFFFFFF.
            Text = text;
            Position = position;
            Alignment = alignment ?? AlignmentType.CENTRE;
            Color = color ?? 0xFFFFFFFF;
        }

        /// <summary>
        /// GoLabel constructor from a data stream
        /// </summary>
        /// <param name="reader"></param>
        internal GoLabel(GoBinaryReader reader)
        {
            try
            {
                //BeginRead(true) will protect label against the case where a GoLabel is constructed
                //from a message that doesn't have all the fields expected by this version of GDP.
                reader.BeginRead<ushort>(true);
                ushort stringLength = reader.ReadUInt16();
                Text = Utils.ReadText(reader, stringLength);
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                Position = new GoPoint3d64f(x, y, z);

                // The block may end right after the position. In that case Alignment keeps its
                // default CENTRE (0) and Color keeps 0, not the 0xFFFFFFFF the public constructor
                // uses.
                if (!reader.IsReadCompleted)
                {
                    // Only exact defined values are accepted. A combination such as LEFT | RIGHT =
                    // 3 is not defined, so it falls back to CENTRE.
                    int a = reader.ReadInt32();
                    if (Enum.IsDefined(typeof(AlignmentType), a)) //GDP messages from the future may add fields we
                        Alignment = (AlignmentType) a;           //may not be aware of. In such cases let's just use
                    else                                         //a default value instead of throwing or leaving garbage inside.
                        Alignment = AlignmentType.CENTRE;

                    // The colour is read only when alignment was present. A block holding
                    // alignment but no colour would fail on this read.
                    Color = reader.ReadUInt32();
                }
            }
            finally
            {
                //EndRead will skip unread bytes, ensuring we don't miss the first field of the next item of this stream.
                reader.EndRead(false);
            }
        }
    }


    /// <summary>
    /// A 3D marker with a one-byte type code. The code is kept as a raw byte and is not checked.
    /// </summary>
    public class GoPositionObject
    {
        /// <summary>
        /// Gets the position object location
        /// </summary>
        public GoPoint3d64f Position { get; }

        /// <summary>
        /// Gets the position object type
        /// </summary>
        public byte Type { get; }


        /// <summary>
        /// Initializes a new instance of <see cref="GoPositionObject"/>.
        /// </summary>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="z">Z position</param>
        /// <param name="type">Position object type</param>
        public GoPositionObject(double x, double y, double z, byte type) : this(new GoPoint3d64f(x, y, z), type)
        {}

        /// <summary>
        /// Initializes a new instance of <see cref="GoPositionObject"/>.
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="type">Position object type</param>
        public GoPositionObject(GoPoint3d64f position, byte type)
        {
            Position = position;
            Type = type;
        }


        /// <summary>
        /// GoPositionObject constructor from a data stream
        /// </summary>
        /// <param name="reader"></param>
        internal GoPositionObject(GoBinaryReader reader)
        {
            // Three doubles followed by one byte. EndRead in the finally block skips any further
            // bytes in the block.
            try
            {
                reader.BeginRead<ushort>(true);
                double x = reader.ReadDouble();
                double y = reader.ReadDouble();
                double z = reader.ReadDouble();
                this.Position = new GoPoint3d64f(x, y, z);
                this.Type = reader.ReadByte();
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }
}
