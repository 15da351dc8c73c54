/*
 * Servlink ReadValue request: it sends a 4-byte symbol handle and, on success, decodes the reply
 * with the given data type into Value.
 */
using System;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Arguments: the symbol handle (4 bytes). Result: the value in its data type's encoding.
    /// </summary>
    public class ReadValue : Request
    {
        readonly uint _handle;
        readonly IDataTypeDescriptor _dataType;

        public ReadValue(uint handle, IDataTypeDescriptor dataType, Action<Request> finished) : base(ServiceId.ReadValue, finished)
        {
            _handle = handle;
            _dataType = dataType;
        }

        public TextValue Value { get; private set; }

        protected override void WriteArguments(DataStream stream)
        {
            stream.WriteUInt32(_handle);
        }

        protected override void ReadResult(DataStream stream)
        {
            // Runs only when the result code is 0, so after a failed read Value stays null.
            Value = _dataType.ReadValueFromStream(stream);
        }
    }
}
