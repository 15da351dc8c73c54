// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors.Addresses): where a parameter is found on the device.
namespace Obtanix.Sid.Descriptors.Addresses
{
    public class CommunicationProperties
    {
        /// <summary>The parameter's address in device memory over XCP; null when not reachable by XCP.</summary>
        public uint? XcpAddress { get; set; }

        /// <summary>The handle a Servlink device gives the parameter in its symbol table; null when not reachable by Servlink.</summary>
        public uint? ServlinkHandle { get; set; }
    }
}
