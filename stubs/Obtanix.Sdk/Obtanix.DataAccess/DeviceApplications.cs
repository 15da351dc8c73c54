// Stands in for the Obtanix SDK (Obtanix.DataAccess): the parameter descriptions of the applications a tool's devices
// run. No host of this build gives a tool any, so none is known.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class DeviceApplications
    {
        /// <summary>
        /// The descriptor of the named parameter, or null when no application has it.
        /// </summary>
        public ParameterDescriptor ParameterDescriptor(ToolParameterName toolParameterName)
        {
            return null;
        }
    }
}
