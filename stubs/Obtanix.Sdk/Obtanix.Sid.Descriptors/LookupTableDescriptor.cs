// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a lookup table parameter.
namespace Obtanix.Sid.Descriptors
{
    public class LookupTableDescriptor : IParameterDescriptor
    {
        public LookupTableDescriptor(ParameterName name, bool isSetting)
        {
            Name = name;
            IsSetting = isSetting;
        }

        public ParameterName Name { get; }

        public bool IsSetting { get; }
    }
}
