/*
 * Holds one facet as three unsigned 32-bit vertex values, set once by the constructor and
 * read-only afterward.
 */
namespace GoPxLSdk.GoGdpMsg
{
    public class GoFacet32u {

        public uint Vertex1 { get; }

        public uint Vertex2 { get; }

        public uint Vertex3 { get; }

        public GoFacet32u(uint vertex1, uint vertex2, uint vertex3) {
            Vertex1 = vertex1;
            Vertex2 = vertex2;
            Vertex3 = vertex3;
        }
    }
}
