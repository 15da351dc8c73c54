// Stands in for the Obtanix SDK (Obtanix.DataAccess): a single or array parameter of a device.
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IBasicOrArrayParameter : IUpdateValue, IParameter
    {
        ParameterDescriptor Descriptor { get; }

        TextValue TextValue { get; }

        bool IsValidValue(TextValue value);

        /// <summary>Text telling which values may be written.</summary>
        string GetWriteConstraintString();
    }
}
