/*
 * Keeps one array parameter's value for a Servlink session and tracks the read and the write in
 * flight through their request fields, which double as guards. A completed read replaces the
 * cached array and raises ValueUpdated. A write merges the new elements into a copy of the cached
 * array, encodes it with the descriptor's data type and sends it. The cache takes that array only
 * if the device confirms the write, and then hands the result to writeFinished.
 */
using System;
using Obtanix.DataAccess;
using Obtanix.Servlink.Request;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// Reads the whole array with one ReadValue. A write of some elements writes the whole array:
    /// the cached elements with the new ones in place, so the array must have been read first.
    /// </summary>
    internal class ArrayParameterValueCache : IArrayParameterValueCache, IUpdateValue
    {
        readonly ParameterDescriptor _descriptor;
        readonly ISession _session;
        /// <summary>
        /// Non-null only while a read is in flight, which blocks a second read.
        /// </summary>
        ReadValue _readRequest;
        WriteValue _writeRequest;
        /// <summary>
        /// Kept in a field and cleared before it is invoked, so the callback may start another
        /// write.
        /// </summary>
        WriteFinishedDelegate _writeFinished;
        TextValue _value;

        public ArrayParameterValueCache(ISession session, ParameterDescriptor descriptor)
        {
            _session = session;
            _descriptor = descriptor;
        }

        public event Action<IUpdateValue> ValueUpdated;

        public TextValue TextValue
        {
            get { return _value; }
        }

        public bool IsValued
        {
            get { return _value != null; }
        }

        public bool IsWriting
        {
            get { return _writeRequest != null; }
        }

        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            ValueUpdated += valueUpdated;
        }

        public void UpdateValue()
        {
            UpdateValue(250);
        }

        public void UpdateValue(int priority)
        {
            // In these cases the call returns quietly, and no ValueUpdated follows.
            if (_readRequest != null || _session == null || !_session.IsConnected)
                return;
            _readRequest = new ReadValue(Handle, _descriptor.DataTypeDescriptor, request =>
            {
                _readRequest = null;
                // A failed read keeps the previous array and raises no event.
                if (!request.DidSucceed)
                    return;
                _value = ((ReadValue)request).Value;
                ValueUpdated?.Invoke(this);
            });
            _session.Connection.Send(_readRequest, priority);
        }

        public void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null)
        {
            if (IsWriting)
                throw new InvalidOperationException("A write is under way.");
            if (!IsValued)
                throw new InvalidOperationException("The array has not been read.");
            // Copied so the cached array is unchanged until the device confirms the write.
            var elements = (TextValue[])_value.Elements.Clone();
            // For example, with 5 cached elements, beginIndex 1 and 2 new values, indexes 1 and 2
            // are replaced. If beginIndex plus the count passes the end, Array.Copy throws.
            Array.Copy(newValues, 0, elements, beginIndex, newValues.Length);
            var value = new TextValue(elements);
            var data = new MemoryDataStream(false, true);
            _descriptor.DataTypeDescriptor.WriteValueToStream(value, data);
            _writeFinished = writeFinished;
            _writeRequest = new WriteValue(Handle, data, _descriptor.DataTypeDescriptor, request =>
            {
                // Cleared before the callback so IsWriting is false when writeFinished runs.
                _writeRequest = null;
                if (request.DidSucceed)
                    _value = value;
                WriteFinishedDelegate finished = _writeFinished;
                _writeFinished = null;
                finished?.Invoke(request.DidSucceed);
            });
            _session.Connection.Send(_writeRequest, priority);
        }

        uint Handle
        {
            get { return _descriptor.CommunicationProperties.ServlinkHandle.Value; }
        }
    }
}
