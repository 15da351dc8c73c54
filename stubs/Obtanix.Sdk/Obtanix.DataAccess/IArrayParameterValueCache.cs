// Stands in for the Obtanix SDK (Obtanix.DataAccess): the cached value of an array parameter, read and written through a session.
using System;
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public interface IArrayParameterValueCache
    {
        ISession Session { get; set; }

        TextValue TextValue { get; set; }

        TextValue GetElementValue(uint index);

        void BeUnvalued();

        void AbortReadRequest();

        void AbortWriteRequest();

        bool IsWriting { get; }

        void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null);

        void WriteValues2(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null);

        bool IsReadRestricted { get; }

        bool IsWriteRestricted { get; }

        bool IsMultiParameterArray { get; }

        bool HasChanges { get; }

        void ClearChanges();

        event Action Changed;
    }
}
