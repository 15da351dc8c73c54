// Stands in for the Obtanix SDK (Obtanix.DataAccess): the cached value of an array parameter, read and written through a session.
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public interface IArrayParameterValueCache
    {
        TextValue TextValue { get; }

        void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null);
    }
}
