// Stands in for the Obtanix SDK (Obtanix.DataAccess): a parameter named together with the device it belongs to; a null device name means the tool's only device.
using System;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    [Serializable]
    public class ToolParameterName
    {
        public ToolParameterName(ToolParameterName other) : this(other.DeviceName, other.ParameterName)
        {
        }

        public ToolParameterName(DeviceName deviceName, ParameterName parameterName)
        {
            DeviceName = deviceName;
            ParameterName = parameterName;
        }

        public DeviceName DeviceName { get; set; }

        public ParameterName ParameterName { get; set; }

        /// <summary>
        /// "Device.Parameter", or the parameter name alone without a device name.
        /// </summary>
        public override string ToString()
        {
            return DeviceName == null ? ParameterName.ToString() : DeviceName + "." + ParameterName;
        }

        public override bool Equals(object obj)
        {
            return obj is ToolParameterName other && Equals(other.DeviceName, DeviceName) && Equals(other.ParameterName, ParameterName);
        }

        public override int GetHashCode()
        {
            return (DeviceName?.GetHashCode() ?? 0) ^ (ParameterName?.GetHashCode() ?? 0);
        }
    }
}
