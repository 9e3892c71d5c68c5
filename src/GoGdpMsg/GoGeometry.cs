using System;
using System.Collections.Generic;

namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// GoLineSet represents a set of lines, with a width, a color, optional arrows and its points.
    /// </summary>
    public class GoLineSet
    {
        /// <summary>
        /// Gets the line width
        /// </summary>
        public float Width { get; }

        /// <summary>
        /// Gets the line color
        /// </summary>
        public uint Color { get; }

        /// <summary>
        /// Gets if line has start point arrow
        /// </summary>
        public bool HasStartPointArrow { get; }

        /// <summary>
        /// Gets if line has end point arrow
        /// </summary>
        public bool HasEndPointArrow { get; }

        /// <summary>
        /// Gets the points of the line set
        /// </summary>
        public IReadOnlyList<GoPoint3d32f> Points => _pointsList;
        /// <summary>
        /// The public constructor replaces this list with the caller's list. Only the stream
        /// constructor fills this default instance.
        /// </summary>
        readonly List<GoPoint3d32f> _pointsList = new List<GoPoint3d32f>();


        /// <summary>
        /// The points list is stored as given, not copied. Later changes the caller makes to it
        /// show through Points, and a null list leaves Points null.
        /// </summary>
        public GoLineSet(float width, uint color, bool hasStartPointArrow, bool hasEndPointArrow, List<GoPoint3d32f> points)
        {
            Width = width;
            Color = color;
            HasStartPointArrow = hasStartPointArrow;
            HasEndPointArrow = hasEndPointArrow;
            _pointsList = points;
        }

        /// <summary>
        /// The header fields sit inside a length-prefixed block. The points follow that block,
        /// outside it.
        /// </summary>
        internal GoLineSet(GoBinaryReader reader)
        {
            ushort pointsCount;
            try
            {
                // The ushort prefix gives the block size. EndRead in the finally block skips any
                // header bytes this reader does not know about, so the point loop starts at the
                // right offset.
                reader.BeginRead<ushort>(true);
                Width = reader.ReadSingle();
                Color = reader.ReadUInt32();
                HasStartPointArrow = reader.ReadBool();
                HasEndPointArrow = reader.ReadBool();
                // A count of 0 gives an empty set. At most 65535 points can follow.
                pointsCount = reader.ReadUInt16();
            }
            finally
            {
                reader.EndRead(false);
            }

            // Each point is three consecutive floats in X, Y, Z order, 12 bytes per point.
            for (int i = 0; i < pointsCount; i++)
            {
                var x = reader.ReadSingle();
                var y = reader.ReadSingle();
                var z = reader.ReadSingle();
                _pointsList.Add(new GoPoint3d32f(x, y, z));
            }
        }
    }


    /// <summary>
    /// GoPointSet represents a set of points drawn with one size and one color.
    /// </summary>
    public class GoPointSet
    {
        /// <summary>
        /// Gets the point size
        /// </summary>
        public float Size { get; private set; }

        /// <summary>
        /// Gets the point color
        /// </summary>
        public uint Color { get; private set; }

        /// <summary>
        /// Gets the points of the point set
        /// </summary>
        public IReadOnlyList<GoPoint3d32f> Points => _pointsList;
        readonly List<GoPoint3d32f> _pointsList = new List<GoPoint3d32f>();

        /// <summary>
        /// As for GoLineSet, the header fields sit inside a length-prefixed block and the points
        /// follow that block, three floats each.
        /// </summary>
        internal void Deserialize(GoBinaryReader reader)
        {
            ushort pointsCount;
            reader.BeginRead<ushort>(true);
            try
            {
                Size = reader.ReadSingle();
                Color = reader.ReadUInt32();
                pointsCount = reader.ReadUInt16();
            }
            finally
            {
                reader.EndRead(false);
            }

            _pointsList.Clear();
            for (int i = 0; i < pointsCount; i++)
            {
                _pointsList.Add(reader.ReadGoPoint3d32f());
            }
        }
    }


    /// <summary>
    /// Base type for regions. Type is fixed by each subclass constructor, so callers can branch on
    /// it without type tests.
    /// </summary>
    public abstract class GoRegion
    {
        /// <summary/>
        public RegionType Type { get; }

        /// <summary/>
        protected GoRegion(RegionType type)
        {
            Type = type;
        }
    }


    /// <summary>
    /// Represents a 2d profile region, with a position, size, and an optional
    /// angle around the Y axis.
    /// </summary>
    /// <remarks>Wraps kRegionProfileRegion2D</remarks>
    public class ProfileRegion2d : GoRegion
    {
        /// <summary>
        /// Gets the X position of this region.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Z position of this region.
        /// </summary>
        public double Z { get; }

        /// <summary>
        /// Gets the width of this region.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the height of this region.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Gets the region rotation around the Y axis.
        /// </summary>
        public double AngleY { get; }

        /// <summary/>
        public ProfileRegion2d(double x, double z, double width, double height, double angleY) : base(RegionType.ProfileRegion2d)
        {
            X = x;
            Z = z;
            Width = width;
            Height = height;
            AngleY = angleY;
        }

        /// <summary>
        /// The read order X, Z, Width, Height, AngleY must match the stream layout exactly. EndRead
        /// skips any trailing fields a newer sender may have added.
        /// </summary>
        internal ProfileRegion2d(GoBinaryReader reader) : base(RegionType.ProfileRegion2d)
        {
            try
            {
                reader.BeginRead<ushort>(true);
                X = reader.ReadDouble();
                Z = reader.ReadDouble();
                Width = reader.ReadDouble();
                Height = reader.ReadDouble();
                AngleY = reader.ReadDouble();
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }


    /// <summary>
    /// Represents a 2d surface region, with a position, size, and an optional
    /// angle around the Z axis.
    /// </summary>
    /// <remarks>Wraps kRegionSurfaceRegion2D</remarks>
    public class SurfaceRegion2d : GoRegion
    {
        /// <summary>
        /// Gets the X position of this region.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y position of this region.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets the width of this region.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the length of this region.
        /// </summary>
        public double Length { get; }

        /// <summary>
        /// Gets the region rotation around the Z axis.
        /// </summary>
        public double AngleZ { get; }

        /// <summary/>
        public SurfaceRegion2d(double x, double y, double width, double length, double angleZ) : base(RegionType.SurfaceRegion2d)
        {
            X = x;
            Y = y;
            Width = width;
            Length = length;
            AngleZ = angleZ;
        }


        /// <summary>
        /// The read order X, Y, Width, Length, AngleZ must match the stream layout. The block is
        /// closed in finally so the stream position stays consistent even if a read throws.
        /// </summary>
        internal SurfaceRegion2d(GoBinaryReader reader) : base(RegionType.SurfaceRegion2d)
        {
            try
            {
                reader.BeginRead<ushort>(true);
                X = reader.ReadDouble();
                Y = reader.ReadDouble();
                Width = reader.ReadDouble();
                Length = reader.ReadDouble();
                AngleZ = reader.ReadDouble();
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }


    /// <summary>
    /// Represents a 3d region, with a position, size.
    /// </summary>
    /// <remarks>Wraps kRegion3D</remarks>
    public class Region3d : GoRegion
    {
        /// <summary>
        /// Gets the X position of this region.
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y position of this region.
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets the Z position of this region.
        /// </summary>
        public double Z { get; }

        /// <summary>
        /// Gets the width of this region.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the length of this region.
        /// </summary>
        public double Length { get; }

        /// <summary>
        /// Gets the height of this region.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Gets the region rotation around the Z axis.
        /// </summary>
        public double AngleZ { get; }

        /// <summary/>
        public Region3d(double x, double y, double z, double width, double length, double height, double angleZ) : base(RegionType.Region3d)
        {
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Length = length;
            Height = height;
            AngleZ = angleZ;
        }


        /// <summary>
        /// Seven doubles are read in the order X, Y, Z, Width, Length, Height, AngleZ. Unread extra
        /// bytes in the block are skipped by EndRead.
        /// </summary>
        internal Region3d(GoBinaryReader reader) : base(RegionType.Region3d)
        {
            try
            {
                reader.BeginRead<ushort>(true);
                X = reader.ReadDouble();
                Y = reader.ReadDouble();
                Z = reader.ReadDouble();
                Width = reader.ReadDouble();
                Length = reader.ReadDouble();
                Height = reader.ReadDouble();
                AngleZ = reader.ReadDouble();
            }
            finally
            {
                reader.EndRead(false);
            }
        }
    }
}
