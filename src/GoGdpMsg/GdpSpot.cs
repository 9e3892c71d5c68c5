/*
 * Holds an immutable pair of a ushort slice index and a uint centre value. Two spots compare and
 * hash equal exactly when both fields match.
 */
namespace GoPxLSdk.GoGdpMsg
{
    public class GdpSpot
    {
        /// <summary>
        /// Gets the slice index value
        /// </summary>
        public ushort Slice { get; }

        /// <summary>
        /// Gets the centre value of spot
        /// </summary>
        public uint Centre { get; }

        public GdpSpot(ushort slice, uint centre)
        {
            Slice = slice;
            Centre = centre;
        }

        public override bool Equals(object obj)
        {
            return obj is GdpSpot other &&
                   Slice == other.Slice &&
                   Centre == other.Centre;
        }

        public override int GetHashCode()
        {
            // The fields are combined by multiply-and-add, which wraps on overflow in the default
            // unchecked context.
            int hashCode = 364034431;
            hashCode = hashCode * -1521134295 + Slice.GetHashCode();
            hashCode = hashCode * -1521134295 + Centre.GetHashCode();
            return hashCode;
        }
    }
}
