/*
 * Declares the read/write failure kinds and the callback signature reporting them with an id and
 * exception.
 */
using System;
namespace GoPxLSdk
{
    public enum GoCtrlChannelErrorType {
        Read,
        Write,
    }
    public delegate void GoCtrlChannelErrorHandler(GoCtrlChannelErrorType type, ulong id, Exception e);
}
