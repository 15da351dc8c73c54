using System;
using System.Linq;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Tool
{
    public static class CompatibleParameterDescriptorsProvider
    {
        /// <summary>
        /// Accepts a parameter whose data type is one of the given descriptor types.
        /// </summary>
        public static Func<IParameterDescriptor, bool> FilterOnDataTypeDescriptor(Type[] dataTypeDescriptorTypes)
        {
            return descriptor => descriptor is ParameterDescriptor parameterDescriptor
                && dataTypeDescriptorTypes.Any(type => type.IsInstanceOfType(parameterDescriptor.DataTypeDescriptor));
        }
    }
}
