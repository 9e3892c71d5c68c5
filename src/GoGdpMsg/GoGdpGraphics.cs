/*
 * Rebuilds seven lists of graphics items from a binary stream. The stream holds a group of seven
 * 16-bit counts first, then the items of each kind in a fixed order: point sets, line sets,
 * regions, planes, rays, labels, positions. Each per-kind method clears its list and then reads
 * exactly its count of items, so a second Deserialize replaces earlier contents instead of
 * appending. The count properties and At methods give indexed access over the same lists, which
 * are also exposed directly and can be changed by callers.
 */
using System.Collections.Generic;

namespace GoPxLSdk.GoGdpMsg
{
    public class GoGdpGraphics
    {
        // Holds all graphics and gives access to graphics by index.
        public List<GoPointSet> PointSet { get; } = new List<GoPointSet>();
        public List<GoLineSet> LineSet { get; } = new List<GoLineSet>();
        public List<GoRegion> RegionSet { get; } = new List<GoRegion>();
        public List<GoPlane> PlaneSet { get; } = new List<GoPlane>();
        public List<GoRay> RaySet { get; } = new List<GoRay>();
        public List<GoLabel> LabelSet { get; } = new List<GoLabel>();
        public List<GoPositionObject> PositionSet { get; } = new List<GoPositionObject>();

        internal void Deserialize(GoBinaryReader serializer)
        {
            // The counts are read between BeginRead and EndRead, and EndRead sits in the finally
            // so it runs even if a count read throws.
            serializer.BeginRead<ushort>(true);
            ushort pointSetCount;
            ushort lineSetCount;
            ushort regionCount;
            ushort planesCount;
            ushort raysCount;
            ushort labelsCount;
            ushort positionsCount;
            try
            {
                pointSetCount = serializer.ReadUInt16();
                lineSetCount = serializer.ReadUInt16();
                regionCount = serializer.ReadUInt16();
                planesCount = serializer.ReadUInt16();
                raysCount = serializer.ReadUInt16();
                labelsCount = serializer.ReadUInt16();
                positionsCount = serializer.ReadUInt16();
            }
            finally
            {
                serializer.EndRead(false);
            }

            // Order matters because the items of each kind follow one another in the stream, so
            // each reader starts where the previous one stopped. A count of zero reads nothing for
            // that kind.
            DeserializePointSets(serializer, pointSetCount);
            DeserializeLineSets(serializer, lineSetCount);
            DeserializeRegions(serializer, regionCount);
            DeserializePlanes(serializer, planesCount);
            DeserializeRays(serializer, raysCount);
            DeserializeLabels(serializer, labelsCount);
            DeserializePositions(serializer, positionsCount);
        }

        /// <summary>
        /// Returned as long; the At methods use the list indexer, so an index outside 0 to count
        /// minus 1 throws ArgumentOutOfRangeException.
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
            PointSet.Clear();
            for (int i = 0; i < count; ++i)
            {
               // Point sets are built empty and then filled by Deserialize, while the other kinds
               // read themselves in their constructors.
               GoPointSet pointSet = new GoPointSet();
               pointSet.Deserialize(serializer);
               PointSet.Add(pointSet);
            }
        }

        private void DeserializeLineSets(GoBinaryReader reader, ushort count)
        {
            LineSet.Clear();
            for (int i = 0; i < count; ++i)
            {
                GoLineSet lineSet = new GoLineSet(reader);
                LineSet.Add(lineSet);
            }
        }

        private void DeserializeRegions(GoBinaryReader reader, ushort count)
        {
            RegionSet.Clear();
            for (int i = 0; i < count; ++i)
            {
                // Each region is preceded by a type byte that picks which region class reads the
                // rest of its data.
                RegionType type = (RegionType)reader.ReadByte();
                switch (type)
                {
                    case RegionType.ProfileRegion2d:
                        ProfileRegion2d profileRegion = new ProfileRegion2d(reader);
                        RegionSet.Add(profileRegion);
                        break;

                    case RegionType.SurfaceRegion2d:
                        SurfaceRegion2d surfaceRegion = new SurfaceRegion2d(reader);
                        RegionSet.Add(surfaceRegion);
                        break;

                    case RegionType.Region3d:
                        Region3d region = new Region3d(reader);
                        RegionSet.Add(region);
                        break;

                    // An unknown type throws NotSupportedException. Regions read so far stay in
                    // RegionSet, and planes, rays, labels and positions keep whatever they held
                    // before this call.
                    default:
                        throw new System.NotSupportedException(string.Format("{0} does not supportdeserializing region with type {1}", "GoGdpRendering", type));
                }
            }
        }

        private void DeserializePlanes(GoBinaryReader reader, ushort count)
        {
            PlaneSet.Clear();
            for (int i = 0; i < count; ++i)
            {
                GoPlane plane = new GoPlane(reader);
                PlaneSet.Add(plane);
            }
        }

        private void DeserializeRays(GoBinaryReader reader, ushort count)
        {
            RaySet.Clear();
            for (int i = 0; i < count; ++i)
            {
                GoRay ray = new GoRay(reader);
                RaySet.Add(ray);
            }
        }

        private void DeserializeLabels(GoBinaryReader reader, ushort count)
        {
            LabelSet.Clear();
            for (int i = 0; i < count; ++i)
            {
                GoLabel label = new GoLabel(reader);
                LabelSet.Add(label);
            }
        }

        private void DeserializePositions(GoBinaryReader reader, ushort count)
        {
            PositionSet.Clear();
            for (int i = 0; i < count; ++i)
            {
                // Positions are the last kind, so after this loop the reader sits just past the
                // final position.
                GoPositionObject position = new GoPositionObject(reader);
                PositionSet.Add(position);
            }
        }
    }
}
