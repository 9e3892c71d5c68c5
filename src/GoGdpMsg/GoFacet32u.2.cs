namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// One triangle facet given by three unsigned vertex indices.
    /// </summary>
    public class GoFacet32u
    {
        public GoFacet32u(uint vertex1, uint vertex2, uint vertex3)
        {
            Vertex1 = vertex1;
            Vertex2 = vertex2;
            Vertex3 = vertex3;
        }

		public uint Vertex1 { get; }
		public uint Vertex2 { get; }
		public uint Vertex3 { get; }
	};
}
