// Stands in for the Obtanix SDK (Obtanix.DataAccess): a lookup table parameter: its breakpoint (index) arrays and its
// output array, each an array parameter.
using System.Collections.Generic;
using System.Linq;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class LookupTableParameter : IParameter
    {
        public LookupTableParameter(LookupTableDescriptor descriptor, IList<IArrayParameter> indexArrays, IArrayParameter outputArray)
        {
            Descriptor = descriptor;
            IndexArrays = indexArrays;
            OutputArray = outputArray;
            Value = new LookupTableParameterValue(indexArrays.Concat(new[] { outputArray }).ToArray());
        }

        public ParameterName Name
        {
            get { return Descriptor.Name; }
        }

        public LookupTableDescriptor Descriptor { get; }

        /// <summary>The breakpoints: of a 2D table one array, of a 3D table the vertical one, then the horizontal one.</summary>
        public IList<IArrayParameter> IndexArrays { get; }

        public IArrayParameter OutputArray { get; }

        public LookupTableParameterValue Value { get; }
    }

    /// <summary>The arrays that make up a table's value: the index arrays, then the output array.</summary>
    public class LookupTableParameterValue
    {
        public LookupTableParameterValue(IArrayParameter[] arrays)
        {
            Arrays = arrays;
        }

        public IArrayParameter[] Arrays { get; }
    }
}
