// Stands in for the Obtanix SDK (Obtanix.Xcp): the XCP connection to a device. Here the device is a simulated
// memory: operations are queued by Execute and carried out against that memory by RunQueued.
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix.Xcp.Operation;

namespace Obtanix.Xcp
{
    public class Connection
    {
        private readonly List<Tuple<int, XcpOperation>> mQueue = new List<Tuple<int, XcpOperation>>();

        public Connection(int memorySize, bool isLittleEndian, int maximumBlockSize, int minimumBlockSeperationTime)
        {
            Memory = new byte[memorySize];
            IsLittleEndian = isLittleEndian;
            MaximumBlockSize = maximumBlockSize;
            MinimumBlockSeperationTime = minimumBlockSeperationTime;
        }

        /// <summary>The simulated device memory; a byte's index is its address.</summary>
        public byte[] Memory { get; }

        public bool IsLittleEndian { get; }

        /// <summary>The application programmed into the device (Obtanix.DataAccess.ApplicationLoader); null until then.</summary>
        public byte[] Application { get; internal set; }

        /// <summary>The most bytes one download command carries.</summary>
        public int MaximumBlockSize { get; }

        /// <summary>Milliseconds to wait between two download commands of one block transfer.</summary>
        public int MinimumBlockSeperationTime { get; }

        /// <summary>Queues an operation; a lower priority number runs sooner.</summary>
        public void Execute(XcpOperation operation, int priority)
        {
            mQueue.Add(Tuple.Create(priority, operation));
        }

        /// <summary>Drops a queued operation, which then never finishes.</summary>
        public void Abort(XcpOperation operation)
        {
            mQueue.RemoveAll(entry => entry.Item2 == operation);
        }

        /// <summary>
        /// Carries out the queued operations, the most urgent first (in order of queuing among equals), including those
        /// queued by the callbacks meanwhile; returns how many ran.
        /// </summary>
        public int RunQueued()
        {
            int count = 0;
            while (mQueue.Count > 0)
            {
                Tuple<int, XcpOperation> next = mQueue.First(entry => entry.Item1 == mQueue.Min(e => e.Item1));
                mQueue.Remove(next);
                next.Item2.Execute(this);
                count++;
            }
            return count;
        }

        /// <summary>Reads count bytes from address; null when they are not all inside the memory.</summary>
        internal byte[] Upload(uint address, int count)
        {
            if (address + (long)count > Memory.Length)
            {
                return null;
            }
            byte[] data = new byte[count];
            Array.Copy(Memory, address, data, 0, count);
            return data;
        }

        /// <summary>Writes data at address; false, writing nothing, when it does not all fit inside the memory.</summary>
        internal bool Download(uint address, byte[] data)
        {
            if (address + (long)data.Length > Memory.Length)
            {
                return false;
            }
            Array.Copy(data, 0, Memory, address, data.Length);
            return true;
        }
    }
}
