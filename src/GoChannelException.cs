using System;

namespace GoPxLSdk
{
    /// <summary>
    /// The channel itself failed: no connection, a lost connection, a failed write or no reply in
    /// time. A reply with a non-Ok status is a GoRequestException instead.
    /// </summary>
    public class GoChannelException : Exception
    {
        public GoChannelException(string message) : base(message)
        {
        }
    }
}
