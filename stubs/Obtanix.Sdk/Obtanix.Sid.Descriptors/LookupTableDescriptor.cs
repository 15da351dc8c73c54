// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a lookup table parameter.
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class LookupTableDescriptor : IParameterDescriptor
    {
        public LookupTableDescriptor(ParameterName name, bool isSetting)
        {
            Name = name;
            IsSetting = isSetting;
        }

        public LookupTableDescriptor(ParameterName name, bool isSetting, IList<ParameterDescriptor> indexArrayDescriptors,
            ParameterDescriptor outputArrayDescriptor) : this(name, isSetting)
        {
            IndexArrayDescriptors = indexArrayDescriptors;
            OutputArrayDescriptor = outputArrayDescriptor;
        }

        public ParameterName Name { get; }

        /// <summary>The breakpoint arrays: of a 2D table one, of a 3D table the vertical one, then the horizontal one.</summary>
        public IList<ParameterDescriptor> IndexArrayDescriptors { get; } = new ParameterDescriptor[0];

        public ParameterDescriptor OutputArrayDescriptor { get; }

        public bool IsSetting { get; }
    }
}
