using System.Collections.Generic;

namespace GoPxLSdk.GoGdpMsg
{
    // There can be more than one channel 
    public class MeshMsgChannel
    {
        /// <summary>
        /// The values are fixed at construction; only Buffer can change afterwards.
        /// </summary>
        public MeshMsgChannel(
            ChannelID id,
            ChannelType type,
            ChannelState state,
            uint flag,
            uint allocatedCount,
            uint usedCount)
        {
            Id = id;
            Type = type;
            State = state;
            Flag = flag;
            AllocatedCount = allocatedCount;
            UsedCount = usedCount;
        }

        // Id of the channel
        public ChannelID Id { get; }

        // Type of the channel
        public ChannelType Type { get; }

        // State of the channel
        public ChannelState State { get; }

        // Additional parameters associated with the channel.
        public uint Flag { get; }

        // Number of allocated element in the buffer
        public uint AllocatedCount { get; }

        // The number of elements in the buffer which were filled
        public uint UsedCount { get; }

        // The storage for elements.
        // UsedCount represents the number of element which were extracted from the stream and
        // added to the buffer. AllocatedCount holds the number of placeholders i.e.,
        // buffer.Count <= AllocatedCount.
        public List<object> Buffer { get; } = new List<object>();
    }
}
