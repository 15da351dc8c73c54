/*
 * Exports recorded RTCDC records, together with engine data read from the connection, to a MAT
 * file, and refuses export to delimited text by throwing. The MAT export runs entirely while
 * holding the inherited mSyncRoot lock, and it reads the record list and Count under that lock. It
 * writes, in order, an information struct, an EngineGeometry struct, one named series per scalar
 * record field, four vectors taken from the connection's RTCDC interface, and last one matrix per
 * curve, built from each record's array.
 */
using System;
using System.Linq;

using MotoSim.Common.Extensions;
using MotoSim.Common.IO;
using Obtanix.Datalog;

using BelvoRo.Core.Interfaces;

using JetBrains.Annotations;
using MotoSim.Protocols.LECM.AuxPlatform.Models;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Specializes the generic recorder for RTCDCDataRecord values and overrides only the two
    /// export methods.
    /// </summary>
    [PublicAPI]
    public sealed class RTCDCDataRecorderModel : DataRecorderModel<RTCDCDataRecord>
    {
        #region Construction

        /// <summary>
        /// The capacity, 1000 unless given, is only forwarded to the base recorder, and this class
        /// declares no fields of its own.
        /// </summary>
        public RTCDCDataRecorderModel(int capacity = 1000) : base(capacity) { }

        #endregion

        #region Methods

        public override void ExportToMatFile(string filename, ILECMConnection connection)
        {
            // A connection of any other type, or null, gives null here, and the method then
            // returns below without writing anything.
            var model = connection as LECMAuxCANConnectionModel;
            lock (mSyncRoot)
            {
                // With no records or no suitable connection the method returns before
                // MatFileWriter is constructed, so this method opens no file at all.
                if ((Count <= 0) || (model == null))
                    return;

                // The using block disposes the writer even if a later Write or property read
                // throws. Leaving the lock block releases the lock on the same path.
                using (var writer = new MatFileWriter(filename, null))
                {
                    // The information struct is written first, from the connection itself, before
                    // anything read through the RTCDC interface.
                    WriteInformationMatStruct(writer, connection);
                    // Geometry values are read from the connection at export time and are not
                    // stored in the records, so every file written from the same connection gets
                    // them from that connection.
                    writer.Write(new MatStruct("EngineGeometry",
                        new MatStructField("NumberOfCylinders", new MatDoubleMatrix("NumberOfCylinders", model.EngineConfigurationDataInterface.Model.NumberOfCylinders.Value.ToUInt32(null))),
                        new MatStructField("Bore", new MatDoubleMatrix("Bore", model.RTCDCDataInterface.EngineGeometry.Bore)),
                        new MatStructField("Stroke", new MatDoubleMatrix("Stroke", model.RTCDCDataInterface.EngineGeometry.Stroke)),
                        new MatStructField("ConnectingRod", new MatDoubleMatrix("ConnectingRod", model.RTCDCDataInterface.EngineGeometry.ConnectingRod)),
                        new MatStructField("CompressionRatio", new MatDoubleMatrix("CompressionRatio", model.RTCDCDataInterface.EngineGeometry.CompressionRatio)),
                        new MatStructField("R", new MatDoubleMatrix("R", model.RTCDCDataInterface.EngineGeometry.R)),
                        new MatStructField("Vc", new MatDoubleMatrix("Vc", model.RTCDCDataInterface.EngineGeometry.Vc)),
                        new MatStructField("Vd", new MatDoubleMatrix("Vd", model.RTCDCDataInterface.EngineGeometry.Vd))));
                    // Each scalar series is projected from mRecords in the same enumeration order,
                    // so element i of EventNumber, Cylinder and every series below belongs to the
                    // same record. With 3 records, each of these series has 3 entries.
                    writer.Write(new MatDoubleMatrix("EventNumber", mRecords.Select(x => x.EventNumber).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("Cylinder", mRecords.Select(x => x.Cylinder).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("AverageSpeed", mRecords.Select(x => x.AverageSpeed).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CombustionIntensity", mRecords.Select(x => x.CombustionIntensity).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("KnockIntensity", mRecords.Select(x => x.KnockIntensity).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("MaxKnockPressure", mRecords.Select(x => x.MaxKnockPressure).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("MaxKnockRipple", mRecords.Select(x => x.MaxKnockRipple).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("KnockRippleSum", mRecords.Select(x => x.KnockRippleSum).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("HRSlopeChange", mRecords.Select(x => x.HRSlopeChange).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("MAP", mRecords.Select(x => x.MAP).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("SOC", mRecords.Select(x => x.SOC).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CA10", mRecords.Select(x => x.CA10).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CAx1", mRecords.Select(x => x.CAx1).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CA50", mRecords.Select(x => x.CA50).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CAx2", mRecords.Select(x => x.CAx2).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CA90", mRecords.Select(x => x.CA90).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("PeakPressureCrankAngle", mRecords.Select(x => x.PeakPressureCrankAngle).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("PeakPressure", mRecords.Select(x => x.PeakPressure).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("RateOfPressureRise", mRecords.Select(x => x.RateOfPressureRise).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("PMEP", mRecords.Select(x => x.PMEP).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("IMEPGross", mRecords.Select(x => x.IMEPGross).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("IMEPNet", mRecords.Select(x => x.IMEPNet).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("HRRMax", mRecords.Select(x => x.HRRMax).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("HRRMaxCrankAngle", mRecords.Select(x => x.HRRMaxCrankAngle).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("CumulativeHR", mRecords.Select(x => x.CumulativeHR).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("MisfireStatus", mRecords.Select(x => x.MisfireStatus).ToArray(), true));
                    writer.Write(new MatDoubleMatrix("LatefireStatus", mRecords.Select(x => x.LatefireStatus).ToArray(), true));
                    // These four vectors come from the connection's RTCDC interface rather than
                    // from the records and pass through Convert<double, float>() before writing.
                    // Each is written once for the whole file, not once per record.
                    writer.Write(new MatDoubleMatrix("CylinderPressureCrankAngle", model.RTCDCDataInterface.FullCycleCrankAngleVector.Convert<double, float>(), true));
                    writer.Write(new MatDoubleMatrix("MotoredPressureCrankAngle", model.RTCDCDataInterface.MotoredPressureCrankAngleVector.Convert<double, float>(), true));
                    writer.Write(new MatDoubleMatrix("HeatReleaseCrankAngle", model.RTCDCDataInterface.HeatReleaseCrankAngleVector.Convert<double, float>(), true));
                    writer.Write(new MatDoubleMatrix("Volume", model.RTCDCDataInterface.FullCycleVolumeVectorA.Convert<double, float>(), true));
                    // Each record contributes one array, and StackAsColumnVectors combines those
                    // arrays. These matrices pass false as the last constructor argument, where
                    // the scalar series above pass true.
                    writer.Write(new MatDoubleMatrix("CylinderPressure", mRecords.Select(x => x.CylinderPressure).ToArray().StackAsColumnVectors(), false));
                    writer.Write(new MatDoubleMatrix("MotoredPressure", mRecords.Select(x => x.MotoredPressure).ToArray().StackAsColumnVectors(), false));
                    writer.Write(new MatDoubleMatrix("RawHeatRelease", mRecords.Select(x => x.RawHeatRelease).ToArray().StackAsColumnVectors(), false));
                    writer.Write(new MatDoubleMatrix("NormalizedHeatRelease", mRecords.Select(x => x.NormalizedHeatRelease).ToArray().StackAsColumnVectors(), false));
                    writer.Write(new MatDoubleMatrix("IntegratedHeatRelease", mRecords.Select(x => x.IntegratedHeatRelease).ToArray().StackAsColumnVectors(), false));
                }
            }
        }

        public override void ExportToDelimitedFile(string filename, ILECMConnection connection, string delimiter = ",")
        {
            // The filename, connection and delimiter are never used, and every call throws, so
            // callers must use ExportToMatFile for this record type.
            throw new NotSupportedException("Exporting RTCDC Data records to a delimited text file format is not supported.");
        }

        #endregion
    }
}
