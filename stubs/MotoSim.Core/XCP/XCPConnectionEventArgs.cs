// Stand-in for MotoSim.Core.XCP.XCPConnectionEventArgs (arguments of the XCP master's Connected/Disconnected events).
using System;

namespace MotoSim.Core.XCP
{
    public class XCPConnectionEventArgs : EventArgs
    {
    }
}
