/*
 * Groups a channel's identity, type, state, flag and counts, all fixed at construction, with a
 * Buffer list that starts empty and can be filled through the list. The constructor does not size
 * Buffer from AllocatedCount or UsedCount.
 */
using System.Collections.Generic;

namespace GoPxLSdk.GoGdpMsg {
    public class MeshMsgChannel {
        public List<object> Buffer { get; } = new List<object>();

        public ChannelID Id { get; }

        public ChannelType Type { get; }

        public ChannelState State { get; }

        public uint Flag { get; }

        public uint AllocatedCount { get; }

        public uint UsedCount { get; }

        public MeshMsgChannel(ChannelID id, ChannelType type, ChannelState state, uint flag, uint allocatedCount, uint usedCount) {
            Id = id;
            Type = type;
            State = state;
            Flag = flag;
            AllocatedCount = allocatedCount;
            UsedCount = usedCount;
        }
    }
}
