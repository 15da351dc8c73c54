using System;
using System.IO;
using System.Text;
using System.Threading;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.ViewModels;
using MotoSim.Core.XCP;
using MotoSim.Core.XCP.CAN;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class LECMAuxCANConnectionTests
    {
        private static LECMAuxCANConnectionViewModel CreateConnection()
        {
            // State changes are posted to the context captured at construction.
            SynchronizationContext.SetSynchronizationContext(new SerialSynchronizationContext());
            var connection = new LECMAuxCANConnectionViewModel();
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAux.a2l");
            connection.Database = ASAPDatabaseViewModel.LoadAsync(file, null, CancellationToken.None).Result;
            // No seed & key library is loaded, so the device is reached without unlocking it.
            connection.InitializeAccess = false;
            return connection;
        }

        private static void WriteDevice(LECMAuxCANConnectionViewModel connection, string name, params double[] values)
        {
            // Fails the test if the name is not in the loaded database.
            Assert.True(connection.Model.TryGetVariable(name, out IXCPVariable variable));
            ((XCPCANMaster)connection.Connection).SimulatedDevice.Write(variable, values);
        }

        private static void WaitForState(LECMAuxCANConnectionViewModel connection, LECMConnectionState state)
        {
            // SpinUntil gives up after 10 s; the Assert then reports the state actually reached
            // instead of hanging.
            SpinWait.SpinUntil(() => connection.State == state, 10000);
            Assert.Equal(state, connection.State);
        }

        [Fact]
        public void ConnectValidatesTheDataInterfacesFromTheDeviceAndDisconnectClearsThem()
        {
            var connection = CreateConnection();
            Assert.Equal("LECMAux", connection.Device.Name);
            WriteDevice(connection, "EngCfg_NumberOfCylinders", 4);
            // Cylinders count from 1: cylinder 3 takes the third entry, 540, not the fourth, 360.
            WriteDevice(connection, "EngCfg_CylinderTDCAngleMap", 0, 180, 540, 360);
            WriteDevice(connection, "Enc_AverageSpeed", 1500);
            ((XCPCANMaster)connection.Connection).SimulatedDevice.Write(0x4000, Encoding.ASCII.GetBytes("LECMAux 1.0"));

            connection.ConnectCommand.Execute(null);
            WaitForState(connection, LECMConnectionState.Online);

            Assert.Equal("LECMAux 1.0", connection.Model.ApplicationIdentifier);
            Assert.False(connection.Model.IsApplicationIdentifierConflicted);
            Assert.Equal(DataInterfaceStatus.Available, connection.EngineConfigurationDataInterface.DataInterfaceStatus);
            Assert.True(connection.EngineConfigurationDataInterface.Model.GetCylinderAngleOffset(3, out float offset));
            Assert.Equal(540f, offset);
            Assert.Equal(1500f, connection.EncoderDataInterface.Model.AverageSpeed.Value);
            // The RTCDC data is left at zero: its full cycle length does not match the database.
            Assert.Equal(DataInterfaceStatus.NotAvailable, connection.RTCDCDataInterface.DataInterfaceStatus);

            connection.DisconnectCommand.Execute(null);
            WaitForState(connection, LECMConnectionState.Offline);
            // Disconnecting marks the uploaded values invalid.
            Assert.False(connection.EncoderDataInterface.Model.AverageSpeed.IsDataValid);
        }

        [Fact]
        public void ConnectOnAChannelThatIsNotOfferedStaysOffline()
        {
            var connection = CreateConnection();
            connection.Channel = "CAN 9";

            connection.ConnectCommand.Execute(null);

            // Checked straight after Execute with no wait, so a channel that is not offered fails
            // at once.
            Assert.Equal(XCPMasterConnectionState.ConnectionError, connection.Connection.ConnectionState);
            Assert.Equal(LECMConnectionState.Offline, connection.State);
        }
    }
}
