using System;
using System.Linq;
using Obtanix.Sid.Descriptors;
using Obtanix.Sid.Descriptors.Addresses;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Asks for up to count entries from beginIndex; the device sends as many as fit in one reply.
    /// Reply: entry count (2 bytes), then per entry its name, handle (4 bytes), data type (1 byte:
    /// 0x00 Boolean, 0x01 string, 0x1n unsigned and 0x2n signed integer of n bytes; 0x80 added for an
    /// array of such integers, followed by its element count, 2 bytes), access (1 byte: 0 read-only,
    /// 1 read-write) and units. Strings are a 2-byte length and UTF-8 bytes.
    /// </summary>
    public class GetSymbolTable : Request
    {
        static readonly DeviceDataType[] ElementTypes =
        {
            DeviceDataType.UInt8, DeviceDataType.Int8, DeviceDataType.UInt16, DeviceDataType.Int16, DeviceDataType.UInt32, DeviceDataType.Int32
        };

        readonly uint _count;

        public GetSymbolTable(uint beginIndex, uint count, Action<Request> finished) : base(ServiceId.GetSymbolTable, finished)
        {
            BeginIndex = beginIndex;
            _count = count;
        }

        public uint BeginIndex { get; }

        public ParameterDescriptor[] ParameterDescriptors { get; private set; }

        public override bool IsLarge
        {
            get { return true; }
        }

        protected override void WriteArguments(DataStream stream)
        {
            stream.WriteUInt32(BeginIndex);
            stream.WriteUInt32(_count);
        }

        protected override void ReadResult(DataStream stream)
        {
            var descriptors = new ParameterDescriptor[stream.ReadUInt16()];
            for (int i = 0; i < descriptors.Length; i++)
            {
                string name = stream.ReadString();
                uint handle = stream.ReadUInt32();
                IDataTypeDescriptor dataType = DataType(stream.ReadUInt8(), stream);
                Access access = stream.ReadUInt8() == 0 ? Access.ReadOnly : Access.ReadWrite;
                string units = stream.ReadString();
                descriptors[i] = new ParameterDescriptor(name, new CommunicationProperties { ServlinkHandle = handle }, units, access,
                    false, dataType, 0, 0, null, null, null, null, null, null);
            }
            ParameterDescriptors = descriptors;
        }

        static IDataTypeDescriptor DataType(byte code, DataStream stream)
        {
            if ((code & 0x80) != 0)
            {
                DeviceDataType element = ElementTypes.FirstOrDefault(type => code == (0x80 | (type.IsSigned ? 0x20 : 0x10) | type.ByteCount));
                if (element == null)
                    throw new FormatException("Unknown Servlink array element type " + code);
                return new ArrayDescriptor(element, stream.ReadUInt16());
            }
            if (code == 0x00)
                return new BooleanDescriptor();
            if (code == 0x01)
                return new StringDescriptor();
            int bytes = code & 0x0F;
            if ((code & 0xF0) == 0x10 || (code & 0xF0) == 0x20)
                return new IntegerDescriptor(8 * bytes, (code & 0xF0) == 0x20);
            throw new FormatException("Unknown Servlink data type " + code);
        }
    }
}
