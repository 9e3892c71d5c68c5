/*
 * Holds the point types that GoBinaryReader builds from section-checked reads: two 2D points as
 * structs and three 3D points as classes. None of them can be changed once constructed. Each type
 * defines equality over its coordinates, with == and != routed through Equals, and a hash that
 * mixes the coordinates in X, Y, Z order. The assembly attribute lets the assembly named GoXSensor
 * use this assembly's internal members, such as the reader, writer and timer.
 */
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GoXSensor")]
namespace GoPxLSdk
{
    /// <summary>
    /// As a struct, its default value is (0, 0), and Equals(object) boxes the point it is given.
    /// </summary>
    public struct GoPoint16s
    {
        public short X { get; }
        public short Y { get; }

        public GoPoint16s(short x, short y)
        {
            this.X = x;
            this.Y = y;
        }

        public static bool operator ==(GoPoint16s a, GoPoint16s b)
        {
            // Both operators call Equals, so they agree with it.
            return a.Equals(b);
        }

        public static bool operator !=(GoPoint16s a, GoPoint16s b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            // Formatted as "X, Y", for example "3, -4".
            return $"{X}, {Y}";
        }

        public override bool Equals(object obj)
        {
            // Only another GoPoint16s can be equal; a point of any other type returns false, even
            // with the same coordinates.
            if (obj is GoPoint16s)
            {
                var other = (GoPoint16s)obj;
                return X == other.X && Y == other.Y;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Multiplies the running value by a fixed factor and adds each coordinate's hash, X
            // first and then Y. Overflow wraps in the default unchecked context, and swapping X
            // and Y generally changes the result.
            var hashCode = 1861411795;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            return hashCode;
        }
    }
    public struct GoPoint64f
    {
        public double X { get; }
        public double Y { get; }

        public GoPoint64f(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public static bool operator ==(GoPoint64f a, GoPoint64f b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GoPoint64f a, GoPoint64f b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            // Doubles are formatted with the current culture, so the decimal separator follows it.
            return $"{X}, {Y}";
        }

        public override bool Equals(object obj)
        {
            if (obj is GoPoint64f)
            {
                var other = (GoPoint64f)obj;
                // NaN never compares equal with ==, so a point with a NaN coordinate is not equal
                // even to itself.
                return X == other.X && Y == other.Y;
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = 1861411795;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Unlike the 2D points this is a reference type, but Equals and == compare coordinates, not
    /// references.
    /// </summary>
    public class GoPoint3d16s
    {
        public short X { get; }
        public short Y { get; }
        public short Z { get; }

        public GoPoint3d16s(short x, short y, short z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public static bool operator ==(GoPoint3d16s a, GoPoint3d16s b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GoPoint3d16s a, GoPoint3d16s b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Sealed, so a derived class keeps the "X, Y, Z" form.
        /// </summary>
        public sealed override string ToString()
        {
            return $"{X}, {Y}, {Z}";
        }

        public override bool Equals(object obj)
        {
            var other = obj as GoPoint3d16s;
            // The cast to object makes this a plain reference check, since the overloaded != would
            // call Equals on other, which may be null. The as cast also accepts classes derived
            // from this one.
            return (object)other != null &&
                   X == other.X &&
                   Y == other.Y &&
                   Z == other.Z;
        }

        public override int GetHashCode()
        {
            // Same scheme as the 2D hashes, with a different seed and Z mixed in last.
            var hashCode = -307843816;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            return hashCode;
        }
    }

    public class GoPoint3d32f
    {
        public float X { get; }
        public float Y { get; }
        public float Z { get; }

        public GoPoint3d32f(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public static bool operator ==(GoPoint3d32f a, GoPoint3d32f b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GoPoint3d32f a, GoPoint3d32f b)
        {
            return !a.Equals(b);
        }

        public sealed override string ToString()
        {
            return $"{X}, {Y}, {Z}";
        }

        public override bool Equals(object obj)
        {
            var other = obj as GoPoint3d32f;
            // As with double, == on float treats NaN as unequal to everything, itself included.
            return (object)other != null &&
                   X == other.X &&
                   Y == other.Y &&
                   Z == other.Z;
        }

        public override int GetHashCode()
        {
            var hashCode = -307843816;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// GoBinaryReader.ReadGoPoint3d64f fills this from three doubles read in X, Y, Z order, 24
    /// bytes in all.
    /// </summary>
    public class GoPoint3d64f
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public GoPoint3d64f(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public static bool operator ==(GoPoint3d64f a, GoPoint3d64f b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GoPoint3d64f a, GoPoint3d64f b)
        {
            return !a.Equals(b);
        }

        public sealed override string ToString()
        {
            return $"{X}, {Y}, {Z}";
        }

        public override bool Equals(object obj)
        {
            var other = obj as GoPoint3d64f;
            return (object)other != null &&
                   X == other.X &&
                   Y == other.Y &&
                   Z == other.Z;
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes here because each coordinate's hash is combined in
            // the same fixed order.
            var hashCode = -307843816;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            return hashCode;
        }
    }
}
