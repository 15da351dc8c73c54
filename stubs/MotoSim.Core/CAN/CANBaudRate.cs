// Stand-in for MotoSim.Core.CAN.CANBaudRate (MotoSim's CAN bit rates).
namespace MotoSim.Core.CAN
{
    /// <summary>
    /// CAN bit rates a channel can be opened with.
    /// </summary>
    public enum CANBaudRate
    {
        Rate125Kbps,
        Rate250Kbps,
        Rate500Kbps,
        Rate1Mbps
    }
}
