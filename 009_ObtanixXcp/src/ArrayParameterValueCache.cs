/*
 * Caches the element values of one array parameter, reading them from and writing them to a device
 * through an XCP session connection. Reads and writes are queued on the connection as ReadArray
 * and WriteArray operations. Their completion callbacks copy results into the element array and
 * raise ValueUpdated. The cache counts as valued only while every element is non-null. A failed
 * read clears all elements, and a failed write requests a re-read. At most one read and one write
 * are tracked at a time, and replacing the Session aborts both first.
 */
using System;
using System.Diagnostics;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Sid.Descriptors.Addresses;
using Obtanix.Xcp.Operation;

namespace Obtanix.Xcp
{
    internal class ArrayParameterValueCache : IArrayParameterValueCache, IUpdateValue
    {
        private readonly ParameterDescriptor _descriptor;
        /// <summary>
        /// One slot per array element, sized from the descriptor's Size; a null slot means that
        /// element has not been read or was cleared.
        /// </summary>
        private TextValue[] _values;

        /// <summary>
        /// Stored through an `as` cast in the Session setter, so an ISession that is not a Session
        /// leaves this null; UpdateValue and AbortOperation then skip their work.
        /// </summary>
        private Session _session;
        private ReadArray _readOperation;
        private WriteArray _writeOperation;
        /// <summary>
        /// Cleared before it is invoked, so each write's callback runs at most once.
        /// </summary>
        private WriteFinishedDelegate _writeFinished;

        // Holds the current priority of _readOperation. As this shared with the 
        // session-level read operation, it is not in operation base class.
        private int _currentPriority = int.MaxValue;

        public ArrayParameterValueCache(Session session, ParameterDescriptor descriptor)
        {
            _descriptor = descriptor;
            // Assumes the data type descriptor implements IArrayDescriptor; any other descriptor
            // throws InvalidCastException here.
            _values = new TextValue[((IArrayDescriptor) _descriptor.DataTypeDescriptor).Size];
            // Goes through the Session setter, whose abort calls do nothing here because both
            // operation fields are still null.
            Session = session;
        }

        public event Action<IUpdateValue> ValueUpdated;

        /// <summary>
        /// Only attaches the handler; it is not invoked with the current value.
        /// </summary>
        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            ValueUpdated += valueUpdated;
        }

        public TextValue GetElementValue(uint index)
        {
            // Returns null for an element not yet read; an index beyond the array throws
            // IndexOutOfRangeException.
            return _values[index];
        }

        public TextValue TextValue
        {
            get
            {
                if (!IsValued)
                {
                    throw new InvalidOperationException("Parameter is not valued");    
                }
                return new TextValue(_values);
            }
            set { throw new Exception("The method or operation is not implemented."); }
        }

        public bool IsValued
        {
            // A zero-length array has no null element and so counts as valued.
            get { return !Array.Exists(_values, element => element == null); }
        }

        public void BeUnvalued()
        {
            for (int i = 0; i < _values.Length; i++)
            {
                _values[i] = null;
            }
            // Dropping the pending read matters because ReadOperationFinished returns early when
            // _readOperation is null, so a late completion cannot refill the cleared elements.
            AbortReadRequest();
        }

        public void AbortReadRequest()
        {
            AbortOperation(_readOperation);
            _readOperation = null;
        }

        public void AbortWriteRequest()
        {
            AbortOperation(_writeOperation);
            _writeOperation = null;
            _writeFinished = null;
        }

        private void AbortOperation(XcpOperation operation)
        {
            // The abort is sent only on a live connection; otherwise the caller just drops its
            // reference.
            if ((operation != null) && (_session != null) && _session.IsConnected)
            {
                _session.Connection.Abort(operation);
            }
        }
        

        public bool IsWriting
        {
            get { return _writeOperation != null; }
        }

        public void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority,object writeLock = null)
        {
            if (IsWriting)
            {
                throw new InvalidOperationException();
            }
            // The element byte count is the address stride, e.g. base 0x1000, 4-byte elements and
            // beginIndex 3 give address 0x100C.
            uint stepSize = (uint) ((IArrayDescriptor) _descriptor.DataTypeDescriptor).DeviceDataType.ByteCount;
            uint address = _descriptor.CommunicationProperties.XcpAddress.Value + beginIndex * stepSize;
            _writeOperation = new WriteArray(address, _session.Connection.IsLittleEndian, _session.Connection.MaximumBlockSize,_session.Connection.MinimumBlockSeperationTime, beginIndex, newValues,
                                             _descriptor.DataTypeDescriptor, WriteOperationFinished);
            _session.Connection.Execute(_writeOperation,priority);
            _writeFinished = writeFinished;
        }

        public void WriteValues2(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null)
        {
            WriteValues(beginIndex, newValues, writeFinished, priority, null);
        }

        /// <summary>
        /// The field is cleared before callbacks run, so IsWriting is already false inside Changed
        /// and writeFinished, and a new write may start from them.
        /// </summary>
        private void WriteOperationFinished(XcpOperation writeOperation)
        {
            if (_writeOperation == null)
            {
                return;
            }

            WriteArray op = _writeOperation;
            _writeOperation = null;

            if (!op.DidSucceed)
            {
                Trace.WriteLine(_descriptor.Name + " WriteValue failed.", "XCP");
                UpdateValue(); // restore our cache in case the device displaced our value
            }
            else
            {
                try
                {
                    // On success the written values go straight into the cache instead of being
                    // read back; if the copy throws, a full re-read replaces it.
                    SetValues(op.BeginIndex, op.Values);
                    IndicateValueUpdated();
                }
                catch (Exception)
                {
                    UpdateValue(); 
                }
                // Changed is raised only when the write succeeded.
                var handler = Changed;
                if (handler != null) handler();
            }

            if (_writeFinished != null)
            {
                WriteFinishedDelegate dele = _writeFinished;
                _writeFinished = null;
                dele(writeOperation.DidSucceed);
            }
        }

        private void SetValues(uint beginIndex, TextValue[] deviceValues)
        {
            // Throws ArgumentException when beginIndex plus the value count exceeds the array
            // length; both callers catch this and fall back to BeUnvalued or UpdateValue.
            Array.Copy(deviceValues, 0, _values, beginIndex, deviceValues.Length);
        }

        public bool IsReadRestricted
        {
            get { return !_session.AuthorizedAt(_descriptor.ReadSecurityLevel); }
        }

        public bool IsWriteRestricted
        {
            get { return !_session.AuthorizedAt(_descriptor.WriteSecurityLevel); }
        }

        public bool IsMultiParameterArray
        {
            get { return false; }
        }

        public bool HasChanges { get; private set; }

        public void ClearChanges() { }

        public event Action Changed;

        public void UpdateValue()
        {
            // Default read priority is 250.
            UpdateValue(250);
        }

        // Dont use a priority that can be lower level than SessionPriorities.Synchronous  
        // Otherwise trace events could be emitted during wait loops.
        public void UpdateValue(int priority)
        {

            // A smaller number wins: with a read pending at 250, a request at 100 aborts it and
            // reissues at 100, while a request at 300 is ignored.
            if ((IsUpdating && priority >= _currentPriority ) || (_session == null) || (!_session.IsConnected))
            {
                return;
            }

            if (IsUpdating && priority < _currentPriority)
            {
                AbortReadRequest();
            }

            // _currentPriority is not reset when a read completes, but it is only compared while a
            // read is pending.
            _currentPriority = priority;

            // Always reads the whole array from the parameter's base address.
            _readOperation = new ReadArray(_descriptor.CommunicationProperties.XcpAddress.Value, _descriptor.DataTypeDescriptor, ReadOperationFinished);
            _session.Connection.Execute(_readOperation,_currentPriority);
        }

        private bool IsUpdating
        {
            get { return _readOperation != null; }
        }
        
        private void ReadOperationFinished(XcpOperation readOperation)
        {
            // Returns when no read is tracked, such as after BeUnvalued or AbortReadRequest.
            if (_readOperation == null)
            {
                return;
            }
            ReadArray op = _readOperation;
            _readOperation = null;

            if (!op.DidSucceed)
            {
                Trace.WriteLine(_descriptor.Name + " ReadValue failed.", "XCP");
            }

            try
            {
                if (op.DidSucceed)
                {
                    SetValues(0, op.Value.Elements);
                }
                else
                {
                    // BeUnvalued's inner AbortReadRequest sends nothing, since _readOperation is
                    // already null.
                    BeUnvalued();
                }
            }
            catch (Exception)
            {
                BeUnvalued();
            }

            // Raised after every completed read, success or failure, so listeners must check
            // IsValued.
            IndicateValueUpdated();
        }

        private void IndicateValueUpdated()
        {
            if (ValueUpdated != null)
            {
                ValueUpdated(this);
            }
        }

        public ISession Session
        {
            get { return _session; }
            set
            {
                // Both aborts are sent on the previous session because _session is replaced only
                // afterwards.
                AbortReadRequest();
                AbortWriteRequest();
                _session = value as Session;
            }
        }

        public DateTime ValueUpdatedTime
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
    }
}
