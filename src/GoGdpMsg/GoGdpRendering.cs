/*
 * Reads the base message fields first, then the graphics payload, which continues from the same
 * reader position.
 */
namespace GoPxLSdk.GoGdpMsg
{
    public class GoGdpRendering : GoGdpMsg
    {
        public GoGdpGraphics Graphics { get; private set; } = new GoGdpGraphics();

        public GoGdpRendering() : base(MessageType.Rendering) { }

        internal override void Deserialize(GoBinaryReader reader)
        {
            base.Deserialize(reader);
            Graphics.Deserialize(reader);
        }
    }
}
