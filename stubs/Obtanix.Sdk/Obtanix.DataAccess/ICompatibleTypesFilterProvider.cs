// Stands in for the Obtanix SDK (Obtanix.DataAccess): tells which parameters an editor may offer.
using System;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface ICompatibleTypesFilterProvider
    {
        Func<IParameterDescriptor, bool> CompatibleDescriptorFilter { get; }
    }
}
