// Stand-in for what MotoSim's XCP-on-CAN master learns about the device when it connects (XCPCANMaster.ConnectionInfo).
namespace MotoSim.Core.XCP.CAN
{
    public sealed class XCPConnectionInfo
    {
        /// <summary>The identifier the device reports, or null before a connection.</summary>
        public string ApplicationIdentifier { get; }

        /// <summary>The device reports another identifier than the EPK of its A2L module.</summary>
        public bool IsApplicationIdentifierConflicted { get; }

        public XCPConnectionInfo(string applicationIdentifier, bool isApplicationIdentifierConflicted)
        {
            ApplicationIdentifier = applicationIdentifier;
            IsApplicationIdentifierConflicted = isApplicationIdentifierConflicted;
        }
    }
}
