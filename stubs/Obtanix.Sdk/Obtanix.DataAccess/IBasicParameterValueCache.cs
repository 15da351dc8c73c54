// Stands in for the Obtanix SDK (Obtanix.DataAccess): the protocol's cache behind a single parameter: reads the value from the device and writes it.
using System;
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public interface IBasicParameterValueCache : IUpdateValue, IDisposable
    {
        TextValue TextValue { get; }

        void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock);

        void AbortWriteRequest();
    }
}
