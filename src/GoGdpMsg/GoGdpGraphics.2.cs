using System;
using System.Collections.Generic;

namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// Holds the graphics overlays of one message as seven typed lists, filled by Deserialize.
    /// </summary>
    public class GoGdpGraphics
    {
        internal void Deserialize(GoBinaryReader serializer)
        {
            // The seven overlay counts sit in their own block whose length prefix is a ushort;
            // EndRead runs even if a count read fails, so the reader is never left inside this
            // block.
            serializer.BeginRead<ushort>(true);

            ushort pointSetCount, lineSetCount, regionCount, planeCount, rayCount, labelCount, positionCount;

            try
            {
                pointSetCount = serializer.ReadUInt16();
                lineSetCount = serializer.ReadUInt16();
                regionCount = serializer.ReadUInt16();
                planeCount = serializer.ReadUInt16();
                rayCount = serializer.ReadUInt16();
                labelCount = serializer.ReadUInt16();
                positionCount = serializer.ReadUInt16();
            }
            finally
            {
                serializer.EndRead();
            }

            // The overlay kinds follow the count block in a fixed order: point sets, line sets,
            // regions, planes, rays, labels, positions. Reordering these calls would misread every
            // later item.
            DeserializePointSets(serializer, pointSetCount);
            DeserializeLineSets(serializer, lineSetCount);
            DeserializeRegions(serializer, regionCount);
            DeserializePlanes(serializer, planeCount);
            DeserializeRays(serializer, rayCount);
            DeserializeLabels(serializer, labelCount);
            DeserializePositions(serializer, positionCount);
        }

        /// <summary>
        /// The Count and At accessors read the public lists, so they reflect any changes a caller
        /// made to those lists after deserialization.
        /// </summary>
        public long PointSetCount => PointSet.Count;

        public GoPointSet PointSetAt(int index) => PointSet[index];

        public long LineSetCount => LineSet.Count;

        public GoLineSet LineSetAt(int index) => LineSet[index];

        public long RegionCount => RegionSet.Count;

        public GoRegion RegionAt(int index) => RegionSet[index];

        public long PlaneCount => PlaneSet.Count;

        public GoPlane PlaneAt(int index) => PlaneSet[index];

        public long RayCount => RaySet.Count;

        public GoRay RayAt(int index) => RaySet[index];

        public long LabelCount => LabelSet.Count;

        public GoLabel LabelAt(int index) => LabelSet[index];

        public long PositionCount => PositionSet.Count;

        public GoPositionObject PositionAt(int index) => PositionSet[index];

        private void DeserializePointSets(GoBinaryReader serializer, ushort count)
        {
            // Each list is cleared first, so deserializing the same object twice replaces its
            // overlays instead of appending to them; a count of zero leaves the list empty.
            PointSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var pointSet = new GoPointSet();
                pointSet.Deserialize(serializer);
                PointSet.Add(pointSet);
            }
        }

        private void DeserializeLineSets(GoBinaryReader reader, ushort count)
        {
            LineSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var lineSet = new GoLineSet(reader);
                LineSet.Add(lineSet);
            }
        }

        private void DeserializeRegions(GoBinaryReader reader, ushort count)
        {
            RegionSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                // Every region is prefixed by a one-byte type tag that selects the concrete region
                // class to read.
                var regionType = (RegionType)reader.ReadByte();

                switch (regionType)
                {
                    case RegionType.ProfileRegion2d:
                        var profileRegion = new ProfileRegion2d(reader);
                        RegionSet.Add(profileRegion);
                        break;

                    case RegionType.SurfaceRegion2d:
                        var surfaceRegion = new SurfaceRegion2d(reader);
                        RegionSet.Add(surfaceRegion);
                        break;

                    case RegionType.Region3d:
                        var region3d = new Region3d(reader);
                        RegionSet.Add(region3d);
                        break;

                    // An unknown tag stops the whole read with an exception, because the byte
                    // length of an unknown region cannot be known and no later item could be
                    // located.
                    default:
                        throw new NotSupportedException($"{nameof(GoGdpRendering)} does not supportdeserializing " +
                                                        $"region with type {regionType}");
                }
            }
        }

        private void DeserializePlanes(GoBinaryReader reader, ushort count)
        {
            PlaneSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var plane = new GoPlane(reader);
                PlaneSet.Add(plane);
            }
        }

        private void DeserializeRays(GoBinaryReader reader, ushort count)
        {
            RaySet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var ray = new GoRay(reader);
                RaySet.Add(ray);
            }
        }

        private void DeserializeLabels(GoBinaryReader reader, ushort count)
        {
            LabelSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var label = new GoLabel(reader);
                LabelSet.Add(label);
            }
        }

        private void DeserializePositions(GoBinaryReader reader, ushort count)
        {
            PositionSet.Clear();

            for (int i = 0; i < count; ++i)
            {
                var position = new GoPositionObject(reader);
                PositionSet.Add(position);
            }
        }

        public List<GoPointSet> PointSet { get; } = new List<GoPointSet>();
        public List<GoLineSet> LineSet { get; } = new List<GoLineSet>();
        public List<GoRegion> RegionSet { get; } = new List<GoRegion>();
        public List<GoPlane> PlaneSet { get; } = new List<GoPlane>();
        public List<GoRay> RaySet { get; } = new List<GoRay>();
        public List<GoLabel> LabelSet { get; } = new List<GoLabel>();
        public List<GoPositionObject> PositionSet { get; } = new List<GoPositionObject>();
    }
}
