/*
 * Exposes a named shared-memory region consumer, with events for newly available data and for a
 * data reset.
 */
using System;
using Obtanix.SharedMemoryRegions;
using Obtanix.SharedMemoryRegions.Common;

namespace BelvoRo.Core.Interfaces
{
    public interface ISharedMemoryRegionDataInterface
    {
        event EventHandler<EventArgs> NewDataAvailable;
        event EventHandler<EventArgs> DataReset;

        string Name { get; }
        SharedMemoryRegionConsumer Consumer { get; }
    }
}
