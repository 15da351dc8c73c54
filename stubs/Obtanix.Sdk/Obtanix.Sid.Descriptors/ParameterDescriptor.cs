// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of one parameter of a device.
using Obtanix.Sid;
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class ParameterDescriptor : IParameterDescriptor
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

        public ParameterDescriptor(string name, CommunicationProperties communicationProperties, string units, Access access,
            bool isDerived, IDataTypeDescriptor dataTypeDescriptor, int readSecurityLevel, int writeSecurityLevel, string description,
            RangeLimitDescriptor minimum, RangeLimitDescriptor maximum, TextValue defaultValue, string helpLink, uint? nonVolatileGroupId)
            : this(name, communicationProperties, dataTypeDescriptor, readSecurityLevel, writeSecurityLevel)
        {
            Units = units;
            Access = access;
            IsDerived = isDerived;
            Description = description;
            Minimum = minimum;
            Maximum = maximum;
            DefaultValue = defaultValue;
            NonVolatileGroupId = nonVolatileGroupId;
        }

        public ParameterName Name { get; }

        public CommunicationProperties CommunicationProperties { get; }

        public IDataTypeDescriptor DataTypeDescriptor { get; }

        /// <summary>The security level a session must be authorized at to read the parameter.</summary>
        public int ReadSecurityLevel { get; }

        /// <summary>The security level a session must be authorized at to write the parameter.</summary>
        public int WriteSecurityLevel { get; }

        public string Units { get; }
        public Access Access { get; } = Access.ReadWrite;
        public bool IsDerived { get; }
        public string Description { get; }
        public RangeLimitDescriptor Minimum { get; }
        public RangeLimitDescriptor Maximum { get; }
        public TextValue DefaultValue { get; }
        public uint? NonVolatileGroupId { get; }

        /// <summary>The parameter's address in device memory (its XCP address); null when it has none.</summary>
        public uint? Address
        {
            get { return CommunicationProperties?.XcpAddress; }
        }

        public bool IsReadOnly
        {
            get { return Access == Access.ReadOnly; }
        }

        /// <summary>
        /// A setting is kept in the device's non-volatile memory, so it belongs to a non-volatile group.
        /// </summary>
        public bool IsSetting
        {
            get { return NonVolatileGroupId.HasValue; }
        }
    }
}
