// Stands in for the Obtanix SDK (Obtanix.DataAccess): a single parameter: its description and the protocol cache that holds its value.
using System;
using System.Collections.Generic;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class BasicParameter : IBasicParameter
    {
        readonly IBasicParameterValueCache _cache;

        public BasicParameter(IBasicParameterValueCache cache, ParameterDescriptor descriptor, IParameterDocument paramDocument)
        {
            _cache = cache;
            Descriptor = descriptor;
        }

        public ParameterDescriptor Descriptor { get; }

        public ParameterName Name
        {
            get { return Descriptor.Name; }
        }

        /// <summary>Handlers are called with this parameter, not with the cache behind it.</summary>
        public event Action<IUpdateValue> ValueUpdated
        {
            add { _cache.ValueUpdated += Forward(value); }
            remove { _cache.ValueUpdated -= Forward(value); }
        }

        readonly Dictionary<Action<IUpdateValue>, Action<IUpdateValue>> _forwarders = new Dictionary<Action<IUpdateValue>, Action<IUpdateValue>>();

        Action<IUpdateValue> Forward(Action<IUpdateValue> handler)
        {
            Action<IUpdateValue> forwarder;
            if (!_forwarders.TryGetValue(handler, out forwarder))
                _forwarders[handler] = forwarder = cache => handler(this);
            return forwarder;
        }

        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            _cache.SubscribeValueUpdatedNoImmediateCallback(Forward(valueUpdated));
        }

        public bool IsValued
        {
            get { return _cache.IsValued; }
        }

        public TextValue TextValue
        {
            get { return _cache.TextValue; }
        }

        public void UpdateValue()
        {
            _cache.UpdateValue();
        }

        public void UpdateValue(int priority)
        {
            _cache.UpdateValue(priority);
        }

        /// <summary>
        /// A value of the descriptor's data type: it must encode, and a number must lie within the limits.
        /// </summary>
        public bool IsValidValue(TextValue value)
        {
            try
            {
                Descriptor.DataTypeDescriptor.WriteValueToStream(value, new Utility.MemoryDataStream(false, true));
            }
            catch (Exception)
            {
                return false;
            }
            double number;
            if (!double.TryParse(value.AsString(), System.Globalization.NumberStyles.Float, value.Culture, out number))
                return true;
            return !(Descriptor.Minimum != null && number < double.Parse(Descriptor.Minimum.Value.AsString(), System.Globalization.CultureInfo.InvariantCulture))
                && !(Descriptor.Maximum != null && number > double.Parse(Descriptor.Maximum.Value.AsString(), System.Globalization.CultureInfo.InvariantCulture));
        }

        public string GetWriteConstraintString()
        {
            if (Descriptor.Minimum == null && Descriptor.Maximum == null)
                return string.Empty;
            return "Range: " + Descriptor.Minimum?.Value + " to " + Descriptor.Maximum?.Value;
        }

        public void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock)
        {
            _cache.WriteValue(value, writeFinished, priority, writeLock);
        }

        public void WriteValue2(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock)
        {
            _cache.WriteValue(value, writeFinished, priority, writeLock);
        }

        public void WriteValue(TextValue value)
        {
            _cache.WriteValue(value, null, 0, null);
        }

        public void AbortWriteRequest()
        {
            _cache.AbortWriteRequest();
        }
    }
}
