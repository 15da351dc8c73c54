// Stands in for the Obtanix SDK (Obtanix.DataAccess): the parameter descriptions of the applications a tool's devices
// run, given by the host.
using System.Collections.Generic;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class DeviceApplications
    {
        readonly Dictionary<ParameterName, ParameterDescriptor> _descriptors = new Dictionary<ParameterName, ParameterDescriptor>();

        public DeviceApplications(IEnumerable<ParameterDescriptor> descriptors)
        {
            foreach (ParameterDescriptor descriptor in descriptors)
                _descriptors[descriptor.Name] = descriptor;
        }

        /// <summary>
        /// The descriptor of the named parameter, or null when no application has it.
        /// </summary>
        public ParameterDescriptor ParameterDescriptor(ToolParameterName toolParameterName)
        {
            ParameterDescriptor descriptor;
            return _descriptors.TryGetValue(toolParameterName.ParameterName, out descriptor) ? descriptor : null;
        }
    }
}
