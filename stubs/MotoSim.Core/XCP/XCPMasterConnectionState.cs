// Stand-in for MotoSim.Core.XCP.XCPMasterConnectionState (state of MotoSim's XCP master).
namespace MotoSim.Core.XCP
{
    public enum XCPMasterConnectionState
    {
        NotConnected,
        Connected,
        ConnectionError
    }
}
