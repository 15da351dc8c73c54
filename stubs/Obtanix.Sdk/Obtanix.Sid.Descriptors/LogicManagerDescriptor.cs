// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a logic manager parameter (a configurable logic expression).
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class LogicManagerDescriptor : IParameterDescriptor
    {
        public LogicManagerDescriptor(ParameterName name, CommunicationProperties communicationProperties, IDataTypeDescriptor dataTypeDescriptor, bool isSetting)
        {
            Name = name;
            CommunicationProperties = communicationProperties;
            DataTypeDescriptor = dataTypeDescriptor;
        }

        public ParameterName Name { get; }

        public CommunicationProperties CommunicationProperties { get; }

        public IDataTypeDescriptor DataTypeDescriptor { get; }

        /// <summary>The non-volatile group the logic manager is saved with; null when it is in none.</summary>
        public uint? NonVolatileGroupId { get; set; }
    }
}
