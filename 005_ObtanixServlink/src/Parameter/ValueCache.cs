/*
 * Keeps one handle's value, set by successful reads and by successful writes. Only reads raise
 * ValueUpdated, so subscribers are not told of a value written through this cache. Writes are left
 * to the injected write operation. Dispose aborts a read in flight.
 */
using System;
using Obtanix.DataAccess;
using Obtanix.Servlink.Request;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// Reads the value of one symbol handle with ReadValue and writes through a write operation.
    /// Only one read is under way at a time.
    /// </summary>
    internal abstract class ValueCache : IBasicParameterValueCache
    {
        readonly ISession _session;
        readonly uint _handle;
        readonly IDataTypeDescriptor _dataType;
        readonly IWriteOperation _writeOperation;
        ReadValue _readRequest;
        TextValue _value;

        protected ValueCache(DataAccess.ISession session, uint handle, IDataTypeDescriptor dataType, IWriteOperation writeOperation)
        {
            // The cast throws if the session is not a Servlink session, since Connection is needed
            // to send.
            _session = (ISession)session;
            _handle = handle;
            _dataType = dataType;
            _writeOperation = writeOperation;
        }

        public event Action<IUpdateValue> ValueUpdated;

        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            ValueUpdated += valueUpdated;
        }

        public bool IsValued
        {
            get { return _value != null; }
        }

        public TextValue TextValue
        {
            get { return _value; }
        }

        public void UpdateValue()
        {
            UpdateValue(250);
        }

        public void UpdateValue(int priority)
        {
            // A call while a read is in flight or while disconnected does nothing, and no event
            // follows.
            if (_readRequest != null || !_session.IsConnected)
                return;
            _readRequest = new ReadValue(_handle, _dataType, ReadFinished);
            _session.Connection.Send(_readRequest, priority);
        }

        void ReadFinished(Request.Request request)
        {
            _readRequest = null;
            // A failed read is traced with its result code, and the old value and subscribers are
            // left as they were.
            if (!request.DidSucceed)
            {
                System.Diagnostics.Trace.WriteLine("ReadValue failed. Result code: " + request.ResultCode, "Servlink");
                return;
            }
            _value = ((ReadValue)request).Value;
            ValueUpdated?.Invoke(this);
        }

        /// <summary>A value written successfully is the cached value from then on.</summary>
        public void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock)
        {
            // The cached value changes only on success and before writeFinished runs, so the
            // callback already sees the new value.
            _writeOperation.Write(value, succeeded =>
            {
                if (succeeded)
                    _value = value;
                writeFinished?.Invoke(succeeded);
            }, priority);
        }

        public void AbortWriteRequest()
        {
        }

        public void Dispose()
        {
            // Aborting needs a live connection, but the field is cleared either way so a later
            // UpdateValue can send again.
            if (_readRequest != null && _session.IsConnected)
                _session.Connection.AbortMessageExchange(_readRequest);
            _readRequest = null;
        }
    }
}
