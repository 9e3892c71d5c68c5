/*
 * Holds twelve coefficients in three rows, X, Y and Z, each ending with a T term. The defaults set
 * XX, YY and ZZ to 1 and everything else to 0. Deserialize overwrites all twelve in that same row
 * order. Equality and hashing compare the coefficients exactly. ReadText decodes a fixed number of
 * UTF-8 bytes into a string.
 */
using System;
using System.Linq;
using System.Text;

namespace GoPxLSdk.GoGdpMsg
{
	public class GoGdpTransform
	{
		public double XX { get; private set; } = 1;
		public double XY { get; private set; } = 0;
		public double XZ { get; private set; } = 0;
		public double XT { get; private set; } = 0;

		public double YX { get; private set; } = 0;
		public double YY { get; private set; } = 1;
		public double YZ { get; private set; } = 0;
		public double YT { get; private set; } = 0;

		public double ZX { get; private set; } = 0;
		public double ZY { get; private set; } = 0;
		public double ZZ { get; private set; } = 1;
		public double ZT { get; private set; } = 0;

		public GoGdpTransform()
		{
		}

		public GoGdpTransform(double xX, double xY, double xZ, double xT, double yX, double yY, double yZ, double yT, double zX, double zY, double zZ, double zT)
		{
			XX = xX;
			XY = xY;
			XZ = xZ;
			XT = xT;
			YX = yX;
			YY = yY;
			YZ = yZ;
			YT = yT;
			ZX = zX;
			ZY = zY;
			ZZ = zZ;
			ZT = zT;
		}

		/// <summary>
		/// Each value is read with ReadSingle and widened to double, so it keeps only float
		/// precision. A stored 0.1 reads back as about 0.10000000149, which is not equal to a
		/// transform built from the double 0.1.
		/// </summary>
		internal void Deserialize(GoBinaryReader serializer)
		{
			XX = serializer.ReadSingle();
			XY = serializer.ReadSingle();
			XZ = serializer.ReadSingle();
			XT = serializer.ReadSingle();
			YX = serializer.ReadSingle();
			YY = serializer.ReadSingle();
			YZ = serializer.ReadSingle();
			YT = serializer.ReadSingle();
			ZX = serializer.ReadSingle();
			ZY = serializer.ReadSingle();
			ZZ = serializer.ReadSingle();
			ZT = serializer.ReadSingle();
		}

		#region operator ==, !=, Equals, GetHashCode

		public override bool Equals(object obj)
		{
			GoGdpTransform transform = obj as GoGdpTransform;
			// Exact double comparison means a NaN in any field makes Equals return false even
			// against the same object.
			return (object)transform != null &&
					XX == transform.XX && XY == transform.XY && XZ == transform.XZ && XT == transform.XT &&
					YX == transform.YX && YY == transform.YY && YZ == transform.YZ && YT == transform.YT &&
					ZX == transform.ZX && ZY == transform.ZY && ZZ == transform.ZZ && ZT == transform.ZT;
		}

		public override int GetHashCode()
		{
			unchecked // Overflow is fine, just wrap
			{
				int hash = 1596574263;
				hash = hash * -1521134295 + XX.GetHashCode();
				hash = hash * -1521134295 + XY.GetHashCode();
				hash = hash * -1521134295 + XZ.GetHashCode();
				hash = hash * -1521134295 + XT.GetHashCode();
				hash = hash * -1521134295 + YX.GetHashCode();
				hash = hash * -1521134295 + YY.GetHashCode();
				hash = hash * -1521134295 + YZ.GetHashCode();
				hash = hash * -1521134295 + YT.GetHashCode();
				hash = hash * -1521134295 + ZX.GetHashCode();
				hash = hash * -1521134295 + ZY.GetHashCode();
				hash = hash * -1521134295 + ZZ.GetHashCode();
				hash = hash * -1521134295 + ZT.GetHashCode();
				return hash;
			}
		}

		public static bool operator ==(GoGdpTransform a, GoGdpTransform b)
		{
			// ReferenceEquals comes first, so two nulls compare equal and one instance always
			// equals itself, even when it holds NaN. A null on either side alone gives false.
			return ReferenceEquals(a, b) || ((object)a != null && a.Equals(b));
		}

		public static bool operator !=(GoGdpTransform a, GoGdpTransform b)
		{
			return !(a == b);
		}

		#endregion
	}

	static class Utils
	{
		/// <summary>
		/// The count is in bytes, not characters, so three bytes may decode to a single character
		/// such as "€". A zero count returns null rather than an empty string.
		/// </summary>
		public static string ReadText(GoBinaryReader serializer, ushort numCharsToRead)
		{
			if (numCharsToRead > 0)
			{
				// Read the bytes from the stream
				byte[] bytes = serializer.ReadBytes(numCharsToRead);
				return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			else
			{
				return null;
			}
		}
	}
}
