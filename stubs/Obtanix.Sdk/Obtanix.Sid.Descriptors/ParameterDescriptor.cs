// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of one parameter of a device.
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class ParameterDescriptor
    {
        public ParameterDescriptor(string name, CommunicationProperties communicationProperties, IDataTypeDescriptor dataTypeDescriptor,
                                   int readSecurityLevel, int writeSecurityLevel)
        {
            Name = new ParameterName(name);
            CommunicationProperties = communicationProperties;
            DataTypeDescriptor = dataTypeDescriptor;
            ReadSecurityLevel = readSecurityLevel;
            WriteSecurityLevel = writeSecurityLevel;
        }

        public ParameterName Name { get; }

        public CommunicationProperties CommunicationProperties { get; }

        public IDataTypeDescriptor DataTypeDescriptor { get; }

        /// <summary>The security level a session must be authorized at to read the parameter.</summary>
        public int ReadSecurityLevel { get; }

        /// <summary>The security level a session must be authorized at to write the parameter.</summary>
        public int WriteSecurityLevel { get; }
    }
}
