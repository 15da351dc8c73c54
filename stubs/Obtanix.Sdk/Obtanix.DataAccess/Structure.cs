// Stands in for the Obtanix SDK (Obtanix.DataAccess): one entry of an event list: the values of its attributes.
using Obtanix.Sid;

namespace Obtanix.DataAccess
{
    public class Structure : IStructure
    {
        public Structure(TextValue[] values)
        {
        }
    }
}
