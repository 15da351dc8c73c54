// Stand-in for MotoSim.Protocols.Xcp.Interfaces.IXCPVariable (a MEASUREMENT or CHARACTERISTIC of MotoSim's A2L database).
namespace MotoSim.Protocols.Xcp.Interfaces
{
    public interface IXCPVariable
    {
        string Name { get; }

        MatrixDim MatrixDim { get; }

        /// <summary>Name of the COMPU_METHOD (key into ASAPDevice.ComputeMethods).</summary>
        string Conversion { get; }
    }
}
