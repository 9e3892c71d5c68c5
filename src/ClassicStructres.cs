/*
 * Packed, sequential layouts for the classic discovery messages: a get-info request header with
 * its reply, and a get-IP command with its reply. Pack = 1 removes all padding, so each field sits
 * at the byte offset right after the one before it. Each ByValArray field with SizeConst 4 is
 * stored inline as four bytes instead of as a reference. The two request layouts are 32 bytes
 * each, four longs.
 */
using System;

namespace GoPxLSdk
{
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ClassicDiscoveryGetInfoHeader
	{
		public long Length;
		public long MessageId;
		public long Signature;
		public long Serial;
	};

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ClassicBroadcastGetInfoReply
	{
		public long Length;
		public long MessageId;
		public long Status;
		public long Signature;
		/// <summary>
		/// This two-byte field sits between longs with no alignment gap, so Serial starts at offset
		/// 34. Length is at 0, MessageId at 8, Status at 16, Signature at 24, and Attr_size at 32.
		/// </summary>
		public ushort Attr_size;
		public long Serial;
		public uint Version;
		public long Uptime;
		public byte IsDhcp;
		public byte AddressVersion;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Address;
		public uint Prefix;
		public byte GatewayVersion;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Gateway;
		public uint ControlPort;
		public uint UpgradePort;
		public uint HealthPort;
		public uint DataPort;
		public uint WebPort;
	};

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ClassicDiscoveryGetIPCommand
	{
		public long Length;
		public long MessageId;
		public long Signature;
		public long Serial;
	};

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ClassicDiscoveryGetIPReply
	{
		public long Length;
		public long MessageId;
		public long Status;
		public long Signature;
		public long Serial;
		public long IsDhcp;
		/// <summary>
		/// The eight four-byte arrays after the six longs make this reply 48 + 32 = 80 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved0;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Address;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Mask;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Gateway;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved3;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved4;
	};
}
