// Stands in for the Obtanix SDK (Obtanix.DataAccess): an array parameter of a device.
namespace Obtanix.DataAccess
{
    public interface IArrayParameter : IBasicOrArrayParameter
    {
        /// <summary>Writes the elements from beginIndex on and waits for nothing.</summary>
        void WriteValues(uint beginIndex, Sid.TextValue[] values);

        /// <summary>Writes the elements from beginIndex on; writeFinished tells whether they were written.</summary>
        void WriteValues(uint beginIndex, Sid.TextValue[] values, WriteFinishedDelegate writeFinished, int priority);
    }
}
