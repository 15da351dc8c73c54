/*
 * Encodes a text value with one data type and sends it as a WriteValue request for one symbol
 * handle on the session's connection. The outcome goes to writeFinished.
 */
using System;
using Obtanix.DataAccess;
using Obtanix.Servlink.Request;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Parameter
{
    internal class ServlinkWriteOperation : IWriteOperation
    {
        readonly uint _handle;
        readonly IDataTypeDescriptor _dataType;
        readonly ISession _session;

        /// <summary>
        /// Takes the handle and data type from the descriptor.
        /// </summary>
        public ServlinkWriteOperation(ParameterDescriptor descriptor, ISession session)
            : this(descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, session)
        {
        }

        public ServlinkWriteOperation(uint handle, IDataTypeDescriptor dataType, ISession session)
        {
            _handle = handle;
            _dataType = dataType;
            _session = session;
        }

        /// <summary>A value the data type cannot encode fails without being sent.</summary>
        public void Write(TextValue value, WriteFinishedDelegate writeFinished, int priority)
        {
            var data = new MemoryDataStream(false, true);
            try
            {
                // Encoding is done before sending, so an encoding exception reports false and
                // nothing reaches the device.
                _dataType.WriteValueToStream(value, data);
            }
            catch (Exception)
            {
                writeFinished?.Invoke(false);
                return;
            }
            // DidSucceed is true only when a reply was read with result code 0. An aborted request
            // never runs its callback, so writeFinished is not called then.
            _session.Connection.Send(new WriteValue(_handle, data, _dataType, request => writeFinished?.Invoke(request.DidSucceed)), priority);
        }
    }
}
