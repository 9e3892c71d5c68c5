/*
 * Holds a box as a position X, Y, Z and extents Width, Length, Height, filled either by the
 * internal constructor or by Deserialize from a binary reader. Equality compares the six values,
 * and the == and != operators go through Equals so both forms agree.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GoPxLSdk.GoGdpMsg
{
    public class GoGdpBoundingBox
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public double Width { get; private set; }
        public double Length { get; private set; }
        public double Height { get; private set; }

        /// <summary>
        /// Leaves all six values at zero until Deserialize fills them.
        /// </summary>
        public GoGdpBoundingBox()
        { }

        internal GoGdpBoundingBox(double x, double y, double z, double width, double length, double height)
        {
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Length = length;
            Height = height;
        }

        /// <summary>
        /// Reads six single-precision values in the order X, Y, Z, Width, Length, Height and widens
        /// each to double, so the stream must hold them in exactly this order.
        /// </summary>
        internal void Deserialize(GoBinaryReader serializer)
        {
            X = serializer.ReadSingle();
            Y = serializer.ReadSingle();
            Z = serializer.ReadSingle();
            Width = serializer.ReadSingle();
            Length = serializer.ReadSingle();
            Height = serializer.ReadSingle();
        }

        public override bool Equals(object obj)
        {
            var box = obj as GoGdpBoundingBox;
            // The cast to object keeps the null test a plain reference check rather than going
            // through the overloaded == operator.
            return (object)box != null &&
                   X == box.X &&
                   Y == box.Y &&
                   Z == box.Z &&
                   Width == box.Width &&
                   Length == box.Length &&
                   Height == box.Height;
        }

        public override int GetHashCode()
        {
            // Combines the same six fields that Equals compares, so equal boxes always get equal
            // hash codes.
            var hashCode = -162955930;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Length.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            return hashCode;
        }
        
        public static bool operator ==(GoGdpBoundingBox a, GoGdpBoundingBox b)
        {
            // Two null references compare equal, while a null and a non-null box compare unequal.
            if (ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(GoGdpBoundingBox a, GoGdpBoundingBox b)
        {
            return !(a == b);
        }
    }
}
