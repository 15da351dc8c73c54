/*
 * Checks that the Aux CAN connection reads values placed in its simulated XCP device through the
 * RTCDC, encoder and knock data interfaces, derives engine geometry and crank-angle windows from
 * them, copies them into records and exports records to a MAT file that the log reads back.
 * CreateConnection loads the A2L test database and selects a device, which binds each interface to
 * its variables. Write then places values in the simulated device by variable name. The tests
 * connect the XCP master only after those writes, and validate each interface before any record
 * copies from it.
 */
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
    public class LECMAuxRTCDCTests
    {
        /// <summary>
        /// The Aux connection with the test database's device selected, which initialises every
        /// data interface from its definition resource.
        /// </summary>
        private static LECMAuxCANConnectionModel CreateConnection()
        {
            // The database is read from a Data folder under the test assembly's base directory, so
            // LECMAux.a2l has to be deployed there.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAux.a2l");
            var database = ASAPDatabaseViewModel.LoadAsync(file, null, CancellationToken.None).Result;
            var connection = new LECMAuxCANConnectionModel();
            connection.Device = database.Devices.First().Instances.First();
            return connection;
        }

        private static void Write(LECMAuxCANConnectionModel connection, string name, params double[] values)
        {
            // Fails the test if the database has no variable of that name. The cast expects the
            // connection's master to be the CAN master that owns the simulated device.
            Assert.True(connection.TryGetVariable(name, out IXCPVariable variable));
            ((XCPCANMaster)connection.XCPMaster).SimulatedDevice.Write(variable, values);
        }

        /// <summary>
        /// Connects to the simulated device holding one 8-point RTCDC cycle of an 86 x 86 mm,
        /// rod 143 mm, CR 10 cylinder and uploads the RTCDC and encoder interfaces.
        /// </summary>
        private static LECMAuxCANConnectionModel CreateUploadedConnection()
        {
            var connection = CreateConnection();
            Write(connection, "RTCDC_Bore", 86);
            Write(connection, "RTCDC_Stroke", 86);
            Write(connection, "RTCDC_ConnectingRod", 143);
            Write(connection, "RTCDC_CompressionRatio", 10);
            Write(connection, "RTCDC_FullCycleVectorLength", 8);
            Write(connection, "RTCDC_FullCycleCrankAngleVector", 0, 90, 180, 270, 360, 450, 540, 630);
            Write(connection, "RTCDC_FullCycleVolumeVectorA", 1, 2, 3, 4, 5, 6, 7, 8);
            // The motored-pressure window is 2 points starting at index 3 of the crank angle
            // vector. The heat-release window set below is 3 points from index 4. Together they
            // give the windows {270, 360} and {360, 450, 540} checked later.
            Write(connection, "RTCDC_MotoredPressureVectorLength", 2);
            Write(connection, "RTCDC_MotoredPressureCrankAngleVectorOffset", 3);
            Write(connection, "RTCDC_HeatReleaseVectorLength", 3);
            Write(connection, "RTCDC_HeatReleaseCrankAngleVectorOffset", 4);
            Write(connection, "RTCDC_CycleNumber", 42);
            Write(connection, "RTCDC_FullCycleCylinderPressureVector", 1, 5, 20, 35, 20, 5, 1, 1);
            Write(connection, "Enc_AverageSpeed", 1500);

            // Connects on the first available channel after every value is written.
            // ValidateDataInterface then uploads from the device.
            connection.XCPMaster.Connect(connection.XCPMaster.CANConfigurations.AvailableChannels.First(), 500, false);
            // The interface's StatusError becomes the failure message, so a failed upload says
            // why.
            Assert.True(connection.RTCDCDataInterface.ValidateDataInterface(CancellationToken.None).Result, connection.RTCDCDataInterface.StatusError);
            Assert.True(connection.EncoderDataInterface.ValidateDataInterface(CancellationToken.None).Result);
            return connection;
        }

        [Fact]
        public void DataInterfaceIsBoundToTheDatabaseVariablesItsDefinitionNames()
        {
            var rtcdc = CreateConnection().RTCDCDataInterface.Model;

            Assert.True(rtcdc.IsInitialized, rtcdc.InitializationError);
            Assert.Equal("RTCDC_Bore", rtcdc.Bore.Variable.Name);
            Assert.Equal(8, rtcdc.FullCycleCrankAngleVector.Dimensions.TotalNumberOfElements);
            // The optional volume vectors B and C are not in the database.
            Assert.Null(rtcdc.FullCycleVolumeVectorB);
        }

        [Fact]
        public void UploadDerivesTheEngineGeometryAndCrankAngleWindows()
        {
            var rtcdc = CreateUploadedConnection().RTCDCDataInterface;

            // Displaced volume is π/4 · bore² · stroke. R is rod length over crank radius, 143 /
            // (86 / 2) = 143 / 43. Clearance volume is Vd / (CR − 1) = Vd / 9.
            double vd = Math.PI / 4 * 86 * 86 * 86;
            Assert.Equal(143.0 / 43.0, rtcdc.EngineGeometry.R, 6);
            Assert.Equal(vd, rtcdc.EngineGeometry.Vd, 1);
            Assert.Equal(vd / 9, rtcdc.EngineGeometry.Vc, 1);
            Assert.Equal(new float[] { 270, 360 }, rtcdc.MotoredPressureCrankAngleVector);
            Assert.Equal(new float[] { 360, 450, 540 }, rtcdc.HeatReleaseCrankAngleVector);
        }

        [Fact]
        public void RecordCopiesAValidCycleAndResetsOnAnInvalidOne()
        {
            var connection = CreateUploadedConnection();
            var record = new RTCDCDataRecord(3);

            Assert.True(record.CopyDataFromInterface(connection));
            Assert.True(record.IsValid);
            Assert.Equal(42u, record.EventNumber);
            // Index 3 of the uploaded pressure vector 1, 5, 20, 35, … is 35.
            Assert.Equal(35f, record.CylinderPressure[3]);

            // What a disconnect does to the interface: every item goes invalid.
            connection.RTCDCDataInterface.ResetDataCommand.Execute(null);

            // After the reset the copy fails, and the record drops what it held: cylinder goes
            // back to 0 and the pressure array to null.
            Assert.False(record.CopyDataFromInterface(connection));
            Assert.False(record.IsValid);
            Assert.Equal(0, record.Cylinder);
            Assert.Null(record.CylinderPressure);
        }

        [Fact]
        public void KnockRecordKeepsItsWindowsAfterAFailedCopyAndZeroesAnInvalidReference()
        {
            var connection = CreateConnection();
            Write(connection, "Knock_SamplingFrequencyHz", 50000);
            Write(connection, "Knock_KnockWindowEventNumber", 7);
            Write(connection, "Knock_KnockWindowSampledSignal", 1, 2, 3, 4);
            Write(connection, "KnockRef_KnockReferenceWindowSampledSignal", 5, 6, 7, 8);
            Write(connection, "KnockRef_KnockReferenceWindowPeak", 9);
            Write(connection, "Enc_AverageSpeed", 1500);
            connection.XCPMaster.Connect(connection.XCPMaster.CANConfigurations.AvailableChannels.First(), 500, false);
            Assert.True(connection.KnockDataInterface.ValidateDataInterface(CancellationToken.None).Result, connection.KnockDataInterface.StatusError);
            Assert.True(connection.KnockReferenceDataInterface.ValidateDataInterface(CancellationToken.None).Result);
            // A record for one knock window and one reference window. Both are kept through the
            // failed copy below.
            var record = new KnockDataRecord(KnockWindowSelect.Cylinder03, KnockWindowSelect.ReferenceWindow01);

            // The engine speed is not uploaded yet.
            Assert.False(record.CopyDataFromInterfaces(connection));
            // The encoder is uploaded only after the first copy has failed. This shows that the
            // knock copy depends on the engine speed.
            Assert.True(connection.EncoderDataInterface.ValidateDataInterface(CancellationToken.None).Result);

            Assert.True(record.CopyDataFromInterfaces(connection));
            Assert.Equal(KnockWindowSelect.Cylinder03, record.KnockWindow);
            Assert.Equal(KnockWindowSelect.ReferenceWindow01, record.ReferenceWindow);
            Assert.Equal(new float[] { 1, 2, 3, 4 }, record.KnockSignal);
            Assert.Equal(new float[] { 5, 6, 7, 8 }, record.ReferenceSignal);
            Assert.Equal(9f, record.ReferenceFFTPeak);

            // Invalid reference data is zeroed, arrays as well as numbers.
            connection.KnockReferenceDataInterface.ResetDataCommand.Execute(null);
            // Unlike the RTCDC record, the copy still succeeds with invalid reference data. The
            // reference signal is zeroed at its previous length of 4.
            Assert.True(record.CopyDataFromInterfaces(connection));
            Assert.Equal(0f, record.ReferenceFFTPeak);
            Assert.Equal(new float[4], record.ReferenceSignal);
        }

        [Fact]
        public void RecordsExportedToAMatFileAreReadBackByTheLog()
        {
            var connection = CreateUploadedConnection();
            // The recorder is put in the Running state before records for cylinders 1 and 3 are
            // appended.
            var recorder = new RTCDCDataRecorderModel { State = DataRecorderState.Running };
            foreach (int cylinder in new[] { 1, 3 })
            {
                var record = new RTCDCDataRecord(cylinder);
                Assert.True(record.CopyDataFromInterface(connection));
                recorder.Append(record);
            }
            // GetTempFileName creates an empty file, and the export writes over it. The file is
            // deleted before the assertions, so a failed check does not leave it behind.
            string file = Path.GetTempFileName();

            recorder.ExportToMatFile(file, connection);
            RTCDCDataRecordLog log = RTCDCDataRecordLog.ReadFromFile(file);
            File.Delete(file);

            Assert.Equal(new[] { 1, 3 }, log.Records.Select(x => x.Cylinder));
            Assert.Equal(42u, log[1].EventNumber);
            Assert.Equal(new float[] { 1, 5, 20, 35, 20, 5, 1, 1 }, log[1].CylinderPressure);
            // The crank-angle, motored-window and volume vectors come from the interface at export
            // time and are read back as doubles. The volume is volume vector A.
            Assert.Equal(new double[] { 0, 90, 180, 270, 360, 450, 540, 630 }, log.CylinderPressureCrankAngle);
            Assert.Equal(new double[] { 270, 360 }, log.MotoredPressureCrankAngle);
            Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }, log.Volume);
        }
    }
}
