using System;

namespace GoPxLSdk.GoGdpMsg
{
	public enum ChannelState
	{
		Error = 0,
		Unallocated = 1,
		Allocated = 2,
		Empty = 3,
		PartialUsed = 4,
		Full = 5
	}

	public enum ChannelType
	{
		Invalid = 0,

		Vertex = 1,
		Facet = 2,
		FacetNormal = 3,
		VertexNormal = 4,
		VertexTexture = 5,
		VertexCurvature = 6
	}

	/// <summary>
	/// Each ID is one less than the matching ChannelType value, because ChannelType reserves zero
	/// for Invalid.
	/// </summary>
	public enum ChannelID
	{
		Vertex = 0,
		Facet = 1,
		FacetNormal = 2,
		VertexNormal = 3,
		VertexTexture = 4,
		VertexCurvature = 5,
	}

	public enum GoCfa
	{
		None,           // Monochrome image, or no color filter.
		BayerBGGR,      // BGGR pattern
		BayerGBRG,      // GBRG pattern
		BayerRGGB,      // RGGB pattern
		BayerGRBG,      // GRBG pattern
	}

	/// <summary>
	/// The underlying ushort matches the wire field width; numeric values are protocol codes, so
	/// members must not be renumbered.
	/// </summary>
	public enum MessageType : ushort
	{
		Signal = 1,
		NullType = 10,
		Stamp = 11,
		UniformProfile = 12,
		ProfilePointCloud = 13,
		UniformSurface = 14,
		SurfacePointCloud = 15,
		Image = 16,
		Spots = 17,
		Mesh = 18,
		Measurement = 19,
		String = 20,
		Rendering = 70,
		PointFeature = 71,
		LineFeature = 72,
		PlaneFeature = 73,
		CircleFeature = 74,
		Health = 100
	};

	public enum RegionType : byte
	{
		ProfileRegion2d = 0,		// x + z shifts in unison, y + value constant
		Region3d = 1,				// x + y + z unpredictable
		SurfaceRegion2d = 2,		// x + y shift in unison, z + value constant
	};
}
