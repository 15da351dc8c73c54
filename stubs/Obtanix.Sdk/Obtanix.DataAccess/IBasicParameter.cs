// Stands in for the Obtanix SDK (Obtanix.DataAccess): a single parameter of a device, read and written through its session.
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public interface IBasicParameter : IBasicOrArrayParameter
    {
        void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock);

        void WriteValue2(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock);

        void AbortWriteRequest();

        /// <summary>Writes the value and waits for nothing: a settings file takes it at once.</summary>
        void WriteValue(TextValue value);
    }
}
