namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// An axis-aligned box given by an origin and its extents along X, Y and Z.
    /// </summary>
    public class GoGdpBoundingBox
    {
        public GoGdpBoundingBox()
        {
        }

        internal GoGdpBoundingBox(double x, double y, double z, double width, double length, double height)
        {
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Length = length;
            Height = height;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        public double Width { get; private set; }

        public double Length { get; private set; }

        public double Height { get; private set; }

        /// <summary>
        /// The box is stored on the wire as six 32-bit floats, which are widened to double here.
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

        /// <summary>
        /// Values are compared exactly, with no tolerance, so two boxes that differ only by
        /// rounding are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var boundingBox = obj as GoGdpBoundingBox;

            return boundingBox is object &&
                   X == boundingBox.X &&
                   Y == boundingBox.Y &&
                   Z == boundingBox.Z &&
                   Width == boundingBox.Width &&
                   Length == boundingBox.Length &&
                   Height == boundingBox.Height;
        }

        public override int GetHashCode()
        {
            int hashCode = -162955930;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Length.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// These operators call Equals on the left operand, so a null left side throws instead of
        /// comparing.
        /// </summary>
        public static bool operator ==(GoGdpBoundingBox a, GoGdpBoundingBox b)
            => a.Equals(b);

        public static bool operator !=(GoGdpBoundingBox a, GoGdpBoundingBox b)
            => !a.Equals(b);
    }
}
