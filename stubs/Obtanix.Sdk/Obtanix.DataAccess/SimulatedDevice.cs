// Stands in for a device reached through the Obtanix SDK (Obtanix.DataAccess): a connected session and its parameter
// document over values held in memory, set by the run or test that uses it. Reads and writes go through the
// parameter's device encoding, as they would on the wire. Its application's SID is the one it is made with, if any.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.DataAccess
{
    public class SimulatedDevice : ISession, IParameterDocument, IDisposable
    {
        readonly Dictionary<ParameterName, TextValue> _values = new Dictionary<ParameterName, TextValue>();
        readonly Dictionary<ParameterName, BasicParameter> _parameters = new Dictionary<ParameterName, BasicParameter>();
        Action _pendingSave;
        bool _isConnected = true;

        public SimulatedDevice()
        {
        }

        public SimulatedDevice(ISidDocument sidDocument)
        {
            SidDocument = sidDocument;
        }

        public event Action<ISession> Disposed;
        public event Action<ISession> Reconnecting;

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        ISession IParameterDocument.Session
        {
            get { return this; }
        }

        public ParameterWriteScheduler ParameterWriteScheduler { get; } = new ParameterWriteScheduler();

        /// <summary>Sets the value the device holds for the parameter.</summary>
        public void SetValue(ParameterName name, string text)
        {
            lock (_values)
                _values[name] = new TextValue(text);
        }

        public TextValue GetValue(ParameterName name)
        {
            lock (_values)
                return _values.TryGetValue(name, out TextValue value) ? value : null;
        }

        /// <summary>One parameter object per parameter name, made on first request.</summary>
        public IBasicParameter Parameter(ParameterDescriptor descriptor)
        {
            lock (_parameters)
            {
                if (!_parameters.TryGetValue(descriptor.Name, out BasicParameter parameter))
                    _parameters.Add(descriptor.Name, parameter = new BasicParameter(new ValueCache(this, descriptor), descriptor, this));
                return parameter;
            }
        }

        /// <summary>The SID of the device's application; null when the device was made without one.</summary>
        public ISidDocument SidDocument { get; }

        /// <summary>The simulated device has no lookup tables.</summary>
        public LookupTableParameter GetTableParameter(ParameterName name)
        {
            return null;
        }

        /// <summary>
        /// Its values are held in memory already, so the save finishes at once, reported on synchronizingObject;
        /// a disconnected device fails it.
        /// </summary>
        public void SaveValues(Action finished, Action<string> failed, Action<string, string, Action> prompt,
            Action<string, Action> confirm, Action<string> disabled, ISynchronizeInvoke synchronizingObject)
        {
            Action save = null;
            save = () =>
            {
                if (_pendingSave != save)
                    return;
                _pendingSave = null;
                if (_isConnected)
                    finished();
                else
                    failed("The device is not connected.");
            };
            _pendingSave = save;
            synchronizingObject.BeginInvoke(save, null);
        }

        public void CancelSave()
        {
            _pendingSave = null;
        }

        public void Dispose()
        {
            _isConnected = false;
            Disposed?.Invoke(this);
        }

        /// <summary>The value as it comes back from the device: encoded and decoded by its data type.</summary>
        static TextValue RoundTrip(ParameterDescriptor descriptor, TextValue value)
        {
            var stream = new MemoryDataStream(false, true);
            descriptor.DataTypeDescriptor.WriteValueToStream(value, stream);
            stream.Position = 0;
            return descriptor.DataTypeDescriptor.ReadValueFromStream(stream);
        }

        sealed class ValueCache : IBasicParameterValueCache
        {
            readonly SimulatedDevice _device;
            readonly ParameterDescriptor _descriptor;
            TextValue _value;

            public ValueCache(SimulatedDevice device, ParameterDescriptor descriptor)
            {
                _device = device;
                _descriptor = descriptor;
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

            /// <summary>Reads the device's value; a parameter the device has no value for stays unvalued.</summary>
            public void UpdateValue(int priority)
            {
                TextValue value = _device.GetValue(_descriptor.Name);
                if (value == null || !_device.IsConnected)
                    return;
                _value = RoundTrip(_descriptor, value);
                ValueUpdated?.Invoke(this);
            }

            public void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock)
            {
                bool succeeded;
                try
                {
                    _device.SetValue(_descriptor.Name, RoundTrip(_descriptor, value).AsString());
                    succeeded = _device.IsConnected;
                }
                catch (Exception)
                {
                    succeeded = false;
                }
                writeFinished?.Invoke(succeeded);
            }

            public void AbortWriteRequest()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
