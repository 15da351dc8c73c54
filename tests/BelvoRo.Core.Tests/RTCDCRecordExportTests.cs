using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using MotoSim.Core.XCP.CAN;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class RTCDCRecordExportTests
    {
        [Fact]
        public void RecordsExportedToMatFileAreReadBackByTheLog()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var connection = new LECMAuxCANConnectionViewModel { InitializeAccess = false };
            string database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAuxRTCDC.a2l");
            connection.Database = ASAPDatabaseViewModel.LoadAsync(database, null, CancellationToken.None).Result;
            var device = ((XCPCANMaster)connection.Connection).SimulatedDevice;
            void Write(string name, params double[] values)
            {
                Assert.True(connection.Model.TryGetVariable(name, out IXCPVariable variable));
                device.Write(variable, values);
            }
            double[] crankAngle = { -360, -270, -180, -90, 0, 90, 180, 270 };
            Write("EngCfg_NumberOfCylinders", 4);
            Write("EngCfg_CylinderTDCAngleMap", 0, 180, 540, 360);
            Write("Enc_AverageSpeed", 1500);
            Write("RTCDC_Bore", 0.1);
            Write("RTCDC_Stroke", 0.12);
            Write("RTCDC_ConnectingRod", 0.2);
            Write("RTCDC_CompressionRatio", 11);
            Write("RTCDC_FullCycleVectorLength", 8);
            Write("RTCDC_FullCycleCrankAngleVector", crankAngle);
            Write("RTCDC_FullCycleVolumeVectorA", 8, 7, 6, 5, 4, 5, 6, 7);
            Write("RTCDC_MotoredPressureVectorLength", 4);
            Write("RTCDC_MotoredPressureCrankAngleVectorOffset", 2);
            Write("RTCDC_HeatReleaseVectorLength", 5);
            Write("RTCDC_HeatReleaseCrankAngleVectorOffset", 1);
            Write("RTCDC_CycleNumber", 41);
            Write("RTCDC_CA50", 8.5);
            Write("RTCDC_FullCycleCylinderPressureVector", 1, 2, 4, 9, 30, 12, 5, 2);

            connection.ConnectCommand.Execute(null);
            SpinWait.SpinUntil(() => connection.State == LECMConnectionState.Online, 10000);
            Assert.Equal(DataInterfaceStatus.Available, connection.RTCDCDataInterface.DataInterfaceStatus);

            var recorder = new RTCDCDataRecorderModel { State = DataRecorderState.Running };
            foreach (int cylinder in new[] { 1, 3 })
            {
                var record = new RTCDCDataRecord(cylinder);
                Assert.True(record.CopyDataFromInterface(connection.Model));
                recorder.Append(record);
            }
            string file = Path.GetTempFileName();
            recorder.ExportToMatFile(file, connection.Model);
            RTCDCDataRecordLog log = RTCDCDataRecordLog.ReadFromFile(file);
            File.Delete(file);

            Assert.Equal(new[] { 1, 3 }, log.Records.Select(x => x.Cylinder));
            Assert.Equal(41u, log[1].EventNumber);
            Assert.Equal(8.5f, log[1].CA50);
            Assert.Equal(new float[] { 1, 2, 4, 9, 30, 12, 5, 2 }, log[1].CylinderPressure);
            Assert.Equal(crankAngle, log.CylinderPressureCrankAngle);
            Assert.Equal(new double[] { -180, -90, 0, 90 }, log.MotoredPressureCrankAngle);
            Assert.Equal(new double[] { 8, 7, 6, 5, 4, 5, 6, 7 }, log.Volume);
        }
    }
}
