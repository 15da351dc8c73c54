// Stand-in for MotoSim.Core.XCP.CAN.XCPCANMaster (MotoSim's XCP-on-CAN master). Instead of a CAN bus it reaches a
// simulated device (SimulatedDevice) on the virtual channels of CANExtensions, and reads and writes the variables of the A2L
// database in that device's memory.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace MotoSim.Core.XCP.CAN
{
    public sealed class XCPCANMaster : IXCPMaster, INotifyPropertyChanged
    {
        private string mSecurityPassword;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<XCPConnectionEventArgs> Connected;
        public event EventHandler<XCPConnectionEventArgs> Disconnected;

        public XCPMasterConnectionState ConnectionState { get; private set; } = XCPMasterConnectionState.NotConnected;

        public bool IsConnected => ConnectionState == XCPMasterConnectionState.Connected;

        public CANConfigurations CANConfigurations { get; } = new CANConfigurations();

        public XCPSecurityDll SecurityDll { get; set; }

        public string SecurityPassword
        {
            get { return mSecurityPassword; }
            set { mSecurityPassword = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecurityPassword))); }
        }

        /// <summary>The A2L device instance to talk to.</summary>
        public ASAPDeviceInstanceViewModel Device { get; set; }

        public XCPConnectionInfo ConnectionInfo { get; private set; } = new XCPConnectionInfo(null, false);

        /// <summary>The device on the other end of the channel.</summary>
        public XCPSimulatedDevice SimulatedDevice { get; } = new XCPSimulatedDevice();

        /// <summary>
        /// Connects on one of the channels CANExtensions offers (the virtual channels take any bit rate) and raises
        /// Connected. On another channel, when the device does not answer on the identifiers of CANConfigurations, or
        /// when initializeAccess can't unlock the device, the state becomes ConnectionError and nothing is raised.
        /// </summary>
        public void Connect(string channel, int baudRateKbps, bool initializeAccess)
        {
            if (!CANConfigurations.AvailableChannels.Contains(channel) || !SimulatedDevice.Answers(CANConfigurations) || (initializeAccess && !InitializeAccess()))
            {
                ConnectionState = XCPMasterConnectionState.ConnectionError;
                return;
            }

            // The device's application identifier is what its memory holds at the A2L's EPK address, as long as the EPK.
            ASAPDevice module = Device?.Parent?.Device;
            string epk = module?.Epk;
            string identifier = epk == null ? string.Empty : Encoding.ASCII.GetString(SimulatedDevice.Read(module.EpkAddress, epk.Length)).TrimEnd('\0');
            ConnectionInfo = new XCPConnectionInfo(identifier, epk != null && epk != identifier);
            ConnectionState = XCPMasterConnectionState.Connected;
            Connected?.Invoke(this, new XCPConnectionEventArgs());
        }

        /// <summary>
        /// Returns to NotConnected; raises Disconnected when a connection was open.
        /// </summary>
        public void Disconnect()
        {
            bool wasConnected = IsConnected;
            ConnectionState = XCPMasterConnectionState.NotConnected;
            if (wasConnected)
            {
                Disconnected?.Invoke(this, new XCPConnectionEventArgs());
            }
        }

        public Task<IEnumerable<XCPUploadResult>> Upload(IXCPVariable[] variables)
        {
            return Task.Run(() => (IEnumerable<XCPUploadResult>)variables.Select(Read).ToArray());
        }

        private XCPUploadResult Read(IXCPVariable variable)
        {
            if (!IsConnected)
            {
                return new XCPUploadResult(null, "Not connected.");
            }
            if (!SimulatedDevice.IsResponding)
            {
                // The connection is lost: unlike Disconnect, the state becomes ConnectionError.
                ConnectionState = XCPMasterConnectionState.ConnectionError;
                Disconnected?.Invoke(this, new XCPConnectionEventArgs());
                return new XCPUploadResult(null, "The device does not respond.");
            }
            var xcpVariable = variable as XCPVariable;
            if (xcpVariable?.ElementType == null)
            {
                return new XCPUploadResult(null, $"Data type '{xcpVariable?.DataType}' can't be read.");
            }

            Array values = xcpVariable.Decode(SimulatedDevice.Read(xcpVariable.Address, xcpVariable.ByteLength));
            return new XCPUploadResult(xcpVariable.MatrixDim.IsScalar ? (IConvertible)values.GetValue(0) : new XCPNumericVectorValue(values), null);
        }

        public Task Download(IXCPVariable[] variables, IConvertible[] values)
        {
            return Task.Run(() =>
            {
                for (int i = 0; i < variables.Length; i++)
                {
                    Write(variables[i], values[i]);
                }
            });
        }

        private void Write(IXCPVariable variable, IConvertible value)
        {
            var xcpVariable = variable as XCPVariable;
            if (!IsConnected || xcpVariable?.ElementType == null)
            {
                return;
            }

            double[] values = (value is XCPNumericVectorValue vector) ? (double[])vector.ToType(typeof(double[]), null) : new[] { value.ToDouble(null) };
            if (values.Length == xcpVariable.MatrixDim.TotalNumberOfElements)
            {
                SimulatedDevice.Write(xcpVariable, values);
            }
        }

        /// <summary>
        /// Unlocks every resource the security library computes keys for, from a seed of the device. Without a
        /// library that computes keys the access fails. (The simulated device holds no secret to check a key with.)
        /// </summary>
        private bool InitializeAccess()
        {
            byte privileges = SecurityDll?.Privileges ?? 0;
            if (privileges == 0)
            {
                return false;
            }
            foreach (byte resource in new[] { XCPSecurityDll.CalPag, XCPSecurityDll.Daq, XCPSecurityDll.Stim, XCPSecurityDll.Pgm })
            {
                if ((privileges & resource) != 0 && !SecurityDll.TryComputeKey(resource, SimulatedDevice.GetSeed(), out _))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
