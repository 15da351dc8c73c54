// Stands in for the Obtanix SDK (Obtanix.DataAccess): a group of values that is read from the device at one rate while enabled.
using System;

namespace Obtanix.DataAccess
{
    public interface IParameterPollingGroup : IDisposable
    {
        bool Enabled { get; set; }

        /// <summary>Milliseconds between two reads of the group.</summary>
        int UpdateRate { get; set; }

        void Add(IUpdateValue value);

        void Remove(IUpdateValue value);
    }
}
