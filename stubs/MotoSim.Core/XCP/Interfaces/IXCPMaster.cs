// Stand-in for MotoSim.Core.XCP.Interfaces.IXCPMaster (MotoSim's XCP master): only the members BelvoRo calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp.Interfaces;

namespace MotoSim.Core.XCP.Interfaces
{
    public interface IXCPMaster
    {
        event EventHandler<XCPConnectionEventArgs> Connected;
        event EventHandler<XCPConnectionEventArgs> Disconnected;

        XCPMasterConnectionState ConnectionState { get; }
        bool IsConnected { get; }
        CANConfigurations CANConfigurations { get; }
        XCPSecurityDll SecurityDll { get; set; }
        string SecurityPassword { get; set; }

        /// <summary>
        /// Connects on a CAN channel; with initializeAccess the protected resources are unlocked through SecurityDll.
        /// </summary>
        void Connect(string channel, int baudRateKbps, bool initializeAccess);

        void Disconnect();

        /// <summary>
        /// Reads the variables from the device: one result per variable, in the same order.
        /// </summary>
        Task<IEnumerable<XCPUploadResult>> Upload(IXCPVariable[] variables);

        /// <summary>
        /// Writes the values (a scalar, or an XCPNumericVectorValue for a vector) to the variables in the device. A value
        /// the device can't take (not connected, a data type it can't hold, too many or too few elements) is not written.
        /// </summary>
        Task Download(IXCPVariable[] variables, IConvertible[] values);
    }
}
