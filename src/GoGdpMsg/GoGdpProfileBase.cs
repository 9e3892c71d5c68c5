namespace GoPxLSdk.GoGdpMsg
{
    /// <summary>
    /// Shared header data for profile messages, filled only by Deserialize after the base message
    /// fields are read.
    /// </summary>
    public abstract class GoGdpProfileBase : GoGdpMsg
    {
        protected GoGdpProfileBase(MessageType type) :
            base(type)
        {
        }

        public uint Width { get; internal set; }

        /// <summary>
        /// Stays at zero on all three axes until Deserialize runs.
        /// </summary>
        public GoPoint3d64f Resolution { get; internal set; } =
            new GoPoint3d64f(0.0, 0.0, 0.0);

        public GoPoint3d64f Offset { get; internal set; } =
            new GoPoint3d64f(0.0, 0.0, 0.0);

        public uint IntensityWidth { get; internal set; }

        public float Exposure { get; internal set; }

        internal override void Deserialize(GoBinaryReader serializer)
        {
            // The base fields come first in the stream, so they must be read before this type's
            // fields.
            base.Deserialize(serializer);
            serializer.BeginRead<ushort>(true);

            // The reads must keep this order: two widths, X/Z resolution, X/Z offset, then
            // exposure.
            try
            {
                Width = serializer.ReadUInt32();
                IntensityWidth = serializer.ReadUInt32();
                var resx        = serializer.ReadDouble();
                var resz        = serializer.ReadDouble();
                // Only X and Z are read from the stream, so Y is always set to 0.0.
                Resolution = new GoPoint3d64f(resx, 0.0, resz);
                var offx        = serializer.ReadDouble();
                var offz        = serializer.ReadDouble();
                Offset     = new GoPoint3d64f(offx, 0.0, offz);
                Exposure   = serializer.ReadSingle();
            }
            finally
            {
                // Runs even when a read throws, so the section opened by BeginRead is always
                // closed.
                serializer.EndRead();
            }
        }
    }
}
