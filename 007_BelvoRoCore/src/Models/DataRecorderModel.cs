using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.IO;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Bounded recorder of DataRecord items. It records only while State is Running. When Capacity
    /// is reached it suspends itself rather than dropping older records.
    /// </summary>
    public abstract class DataRecorderModel<T> : IEnumerable<T>, INotifyPropertyChanged where T : DataRecord
    {
        protected DataRecorderState mState;
        protected Queue<T> mRecords;
        protected object mSyncRoot;
        protected Int32 mCapacity;
        
        public DataRecorderState State
        {
            get { return mState; }
            set
            {
                mState = value;
                UpdateProperty("State");
            }
        }

        // The number of elements in the recording queue
        // Does not indicate available space, use "Capacity" to determine available space
        public Int32 Count
        {
            get { return mRecords.Count; }
        }

        // Capacity is the maximum number of elements in the recording queue
        // Setting capacity to 0 or less will result in unlimited recording
        public Int32 Capacity
        {
            get { return mCapacity; }
            set
            {
                mCapacity = value;
                // ResetQueue builds a new queue, so changing Capacity discards everything recorded
                // so far.
                ResetQueue();
                UpdateProperty("Capacity");
            }
        }

        // Percentage of Capacity that is filled
        // Will be null if capacity is 0 or less
        public Double? PercentFull
        {
            get
            {
                if (Capacity <= 0)
                    return null;
                // Example: Capacity 1000 and Count 250 gives 25.0.
                if (Count >= Capacity)
                    return 100.0;
                return (100.0*Count)/Capacity;
            }
        }

        /// <summary>
        /// The constructor assigns the capacity field directly. The queue starts empty, and nothing
        /// is recorded until State is set to Running.
        /// </summary>
        public DataRecorderModel(Int32 capacity = 1000)
        {
            mSyncRoot = new object();
            mCapacity = capacity;
            ResetQueue();
        }
        
        // Add a new data record
        public void Append(T record)
        {
            lock (mSyncRoot)
            {
                if (record == null || !record.IsValid) // Ignore invalid
                    return;
                if (State != DataRecorderState.Running)
                    return; // Don't record if not running
                // A Capacity of 0 or less means there is no limit, so every valid record is
                // queued.
                if (Count < Capacity || Capacity <= 0) // If no capacity defined or empty space, enqueue
                {
                    mRecords.Enqueue(record);
                    UpdateProperty("Count");
                    UpdateProperty("PercentFull");
                }
                else if (Count >= Capacity && State == DataRecorderState.Running)
                {
                    State = DataRecorderState.Suspended;
                }
            }
        }

        // Clear the recording queue
        public void Clear()
        {
            lock (mSyncRoot)
            {
                mRecords.Clear();
                // TrimExcess releases the storage of a large recording instead of keeping it after
                // the clear.
                mRecords.TrimExcess();
                UpdateProperty("Count");
                UpdateProperty("PercentFull");
            }
        }

        // Get an enumerator from the recording queue
        public IEnumerator<T> GetEnumerator()
        {
            // This enumerates the live queue without taking mSyncRoot. A Queue enumerator throws
            // InvalidOperationException if an Append or Clear changes the queue during
            // enumeration.
            return mRecords.GetEnumerator();
        }

        // Get an enumerator from the recording queue
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Export the contents of the data recorder to a specified file.
        // Must be overridden by inheritors as the implementation is
        // specific to actual data records contained in the queue.
        public abstract void ExportToMatFile(String filename, ILECMConnection connection);

        // Export the contents of the data recorder to a specified file.
        // Must be overridden by inheritors as the implementation is
        // specific to actual data records contained in the queue.
        public abstract void ExportToDelimitedFile(String filename, ILECMConnection connection, String delimiter = ",");

        /// <summary>
        /// This replaces the queue and loses its contents. The new queue is preallocated to
        /// Capacity when Capacity is positive and left unsized otherwise. No lock is taken here.
        /// </summary>
        protected void ResetQueue()
        {
            if (mRecords != null)
            {
                mRecords.Clear();
                mRecords.TrimExcess();
                mRecords = null;
            }
            if (Capacity <= 0)
            {
                mRecords = new Queue<T>();
            }
            else
            {
                mRecords = new Queue<T>(Capacity);
            }
            UpdateProperty("Count");
            UpdateProperty("PercentFull");
        }

        protected void WriteInformationMatStruct(MatFileWriter writer, ILECMConnection connection)
        {
            // Writes a struct named "Information" with the user, the UTC time, the application
            // identifier, the device, the instance and a conflict flag. Strings are encoded to
            // ASCII and decoded again, so any non-ASCII character is stored as '?'. The time text
            // follows the current culture's default format, and null connection strings become
            // empty strings.
            writer.Write(
                new MatStruct("Information", new[]
                {
                    new MatStructField(
                        name: "User",
                        value: new MatCharMatrix(
                            name: "User",
                            value: System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(System.Environment.UserName)))),

                    new MatStructField(
                        name: "UTC",
                        value: new MatCharMatrix(
                            name: "UTC",
                            value: System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(DateTime.Now.ToUniversalTime().ToString()))
                        )
                    ),

                        new MatStructField(
                        name: "ApplicationIdentifier",
                        value: new MatCharMatrix(
                            name: "ApplicationIdentifier",
                            value: System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(connection.ApplicationIdentifier ?? string.Empty)))),

                    new MatStructField(
                        name: "Device",
                        value: new MatCharMatrix(
                            name: "Device",
                            value: System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(connection.DeviceName ?? string.Empty)))),

                    new MatStructField(
                        name: "Instance",
                        value: new MatCharMatrix(
                            name: "Instance",
                            value: System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(connection.DeviceInstanceName ?? string.Empty)))),

                    new MatStructField(
                        name: "IsApplicationIdentifierConflictedWithDevice",
                        value: new MatDoubleMatrix(name: "IsApplicationIdentifierConflictedWithDevice",
                            value: (connection.IsApplicationIdentifierConflicted) ? 1.0 : 0.0)
                    )
                })
            );
        }

        /// <summary>
        /// Writes the same header fields as the MAT version, one name and value per line. Here the
        /// strings are not converted to ASCII, and the flag is written as "True" or "False" instead
        /// of 1.0 or 0.0.
        /// </summary>
        protected void WriteInformationDelimitedFile(TextWriter writer, ILECMConnection connection)
        {
            writer.Buffer("User", true);
            writer.BufferLine(System.Environment.UserName, false);

            writer.Buffer("UTC", true);
            writer.BufferLine(DateTime.Now.ToUniversalTime().ToString(), false);

            writer.Buffer("ApplicationIdentifier", true);
            writer.BufferLine(connection.ApplicationIdentifier ?? string.Empty, false);

            writer.Buffer("Device", true);
            writer.BufferLine(connection.DeviceName ?? string.Empty, false);

            writer.Buffer("Instance", true);
            writer.BufferLine(connection.DeviceInstanceName ?? string.Empty, false);

            writer.Buffer("IsApplicationIdentifierConflictedWithDevice", true);
            writer.BufferLine(connection.IsApplicationIdentifierConflicted.ToString(), false);
            
            writer.FlushBuffer();
        }

        // Event to notify changes in the state of the instance
        public event PropertyChangedEventHandler PropertyChanged;

        // Notify listeners that a change has occurred
        private void UpdateProperty(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
