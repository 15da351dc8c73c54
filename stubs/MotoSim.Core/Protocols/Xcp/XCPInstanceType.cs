// Stand-in for MotoSim.Protocols.Xcp.XCPInstanceType (kind of an XCP device instance in MotoSim's A2L database).
namespace MotoSim.Protocols.Xcp
{
    public enum XCPInstanceType
    {
        /// <summary>The module itself, reached by the XCP master.</summary>
        Master,
        /// <summary>An XCP_ON_CAN transport layer of the module.</summary>
        CAN
    }
}
