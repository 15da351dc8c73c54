// Stands in for the Obtanix SDK (Obtanix.Xcp.Command): a bit-flag field of an XCP command or reply.
using System;

namespace Obtanix.Xcp.Command
{
    [Flags]
    public enum DaqKeyByte
    {
    }
}
