using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.IO;
using Obtanix.Datalog;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides access to a collection of waveform data records
    /// </summary>
    public sealed class WaveformDataRecorderModel : DataRecorderModel<WaveformDataRecord>
    {
        /// <summary>
        /// Gets the recorded data instance.
        /// </summary>
        /// <param name="capacity">The capacity at which we record up to.</param>
        public WaveformDataRecorderModel(int capacity = 1000) : base(capacity) { }

        /// <summary>
        /// Exports the collected records that this model contains as a MAT-file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="connection">The reference to the LECM connection for export.</param>
        public override void ExportToMatFile(string filename, ILECMConnection connection)
        {
            // Held for the whole export because each column below is a separate pass over
            // mRecords. With no records it returns before the writer is built, so no file is
            // created.
            lock (mSyncRoot)
            {
                // Just don't export if for some reason no data has been recorded.
                if (Count <= 0)
                    return;

                // Cast the LECM connection -> this is needed to get the right data interfaces.
                LECMMainCANConnection lecmConnection = connection as LECMMainCANConnection;

                // Create the writer instance -> this will begin writing to disk immediately after construction.
                using (var writer = new MatFileWriter(filename))
                {
                    // Write the MAT-file header 
                    // -> this will use the file comment to store our record connection info.
                    // -> this will also store all the additional information items at the outer level of the recorded struct.
                    WriteInformationMatStruct(writer, connection);

                    // Write the waveform specific record data
                    writer.Write(new MatDoubleMatrix("Sensor", mRecords.Select(x => (double)x.Sensor).ToArray()));
                    // Every column is a double matrix; enum and uint values convert to double
                    // exactly. Entry i of each column comes from record i.
                    writer.Write(new MatDoubleMatrix("SensorStatus", mRecords.Select(x => (double)x.SensorStatus).ToArray()));
                    writer.Write(new MatDoubleMatrix("EventNumber", mRecords.Select(x => (double)x.EventNumber).ToArray()));
                    // The crank angle is added only for an LECMMainCANConnection with a non-empty
                    // CrankAngle; any other connection still gets every column above.
                    writer.Write(new MatDoubleMatrix("Waveforms", DataRecordExtensions.StackAsColumnVectors(mRecords.Select(x => x.Waveform).ToArray()), false));

                    // Write the crank angle array (if possible)
                    if ((lecmConnection != null) && (lecmConnection.WaveformDataInterface.CrankAngle != null) && (lecmConnection.WaveformDataInterface.CrankAngle.Length > 0))
                        writer.Write(new MatDoubleMatrix("WaveformsCrankAngle", lecmConnection.WaveformDataInterface.CrankAngle, false));
                }
            }
        }

        /// <summary>
        /// Exports the collected records this model contains to a delimited text file format.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="connection">The reference to the LECM connection for export.</param>
        /// <param name="delimiter">The delimiter to use on the text file (defaults to a CSV).</param>
        /// <exception cref="System.NotSupportedException">
        /// Exporting Waveform Data records to a delimited text file format is not supported.
        /// </exception>
        public override void ExportToDelimitedFile(string filename, ILECMConnection connection, string delimiter = ",")
        {
            // Always throws; waveform records export only to MAT-files.
            throw new NotSupportedException("Exporting Waveform Data records to a delimited text file format is not supported.");
        }
    }

    /// <summary>
    /// Provides the data structure for assorted, coalesced LECM waveform data.
    /// </summary>
    public sealed class WaveformDataRecord : DataRecord
    {
        private int mSensor;
        private BelvoRo.Core.ViewModels.WaveformSensorStatus mSensorStatus;
        private uint mEventNumber;
        /// <summary>
        /// Never null: Reset assigns an empty array and a successful copy assigns a new one.
        /// </summary>
        private float[] mWaveform;

        /// <summary>
        /// Gets the sensor status.
        /// </summary>
        public BelvoRo.Core.ViewModels.WaveformSensorStatus SensorStatus
        {
            get { return mSensorStatus; }
            private set { mSensorStatus = value; }
        }

        /// <summary>
        /// Gets the LECM sensor number (1 or 2).
        /// </summary>
        public int Sensor
        {
            get { return mSensor; }
            private set { mSensor = value; }
        }

        /// <summary>
        /// Gets the waveform event number.
        /// </summary>
        public uint EventNumber
        {
            get { return mEventNumber; }
            private set { mEventNumber = value; }
        }

        /// <summary>
        /// Gets the array of waveform data floats.
        /// </summary>
        public float[] Waveform
        {
            get { return mWaveform; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformDataRecord"/> class.
        /// </summary>
        public WaveformDataRecord(int sensor)
        {
            // Reset runs first so the record starts with Unknown status, event 0 and an empty
            // waveform; Sensor is set afterwards because Reset leaves it alone.
            Reset();

            Sensor = sensor;
        }

        private void Reset()
        {
            // Calls the base Reset first, then clears the waveform fields. Sensor is kept, so a
            // cleared record still names its sensor.
            base.Reset();

            SensorStatus = BelvoRo.Core.ViewModels.WaveformSensorStatus.Unknown;
            EventNumber = 0;
            mWaveform = new float[0];
        }

        /// <summary>
        /// Copies the data from interface.
        /// </summary>
        /// <param name="dataInterface">The data interface.</param>
        /// <returns><c>true</c> if the data was copied successfully, <c>false</c> otherwise.</returns>
        public bool CopyDataFromInterface(LECMMainWaveformDataInterface dataInterface)
        {
            // Check validity before copying waveform data from the interface
            if (!dataInterface.SensorStatus.IsDataValid)
            {
                // Any invalid field resets the whole record, discarding a status or event number
                // already copied, so the record is either fully updated or cleared.
                Reset();
                return false;
            }

            // The status byte is cast directly to the enum.
            SensorStatus = (BelvoRo.Core.ViewModels.WaveformSensorStatus)dataInterface.SensorStatus.Value.ToByte(null);

            if (!dataInterface.WaveformNumber.IsDataValid)
            {
                Reset();
                return false;
            }

            EventNumber = dataInterface.WaveformNumber.Value.ToUInt32(null);

            if (!dataInterface.Waveform.IsDataValid)
            {
                Reset();
                return false;
            }

            // Update waveform data
            mWaveform = new float[dataInterface.Waveform.Count()];
            // mWaveform is a new array filled from a copy, so later interface changes do not alter
            // this record.
            dataInterface.Waveform.ToArray().CopyTo(mWaveform, 0);
            // Reached only after all three fields were valid and copied.
            IsValid = true;

            // All accessed data is valid, copying was successful
            return true;
        }
    }
}
