// Stands in for the Obtanix SDK (Obtanix.DataAccess.ParameterInformation): the entries of an event list.
using System.Collections.Generic;

namespace Obtanix.DataAccess.ParameterInformation
{
    public class StructureCollection : List<Structure>
    {
    }
}
