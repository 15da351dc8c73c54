// Stands in for the Obtanix SDK (Obtanix.DataAccess): how a protocol writes one parameter value to the device.
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public interface IWriteOperation
    {
        void Write(TextValue value, WriteFinishedDelegate writeFinished, int priority);
    }
}
