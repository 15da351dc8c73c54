// Stands in for the Obtanix SDK (Obtanix.DataAccess): an array parameter: its description and the protocol cache that holds its elements.
using System;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class ArrayParameter : IArrayParameter
    {
        readonly IArrayParameterValueCache _cache;

        public ArrayParameter(IArrayParameterValueCache cache, ParameterDescriptor descriptor, IParameterDocument paramDocument)
        {
            _cache = cache;
            Descriptor = descriptor;
        }

        public ParameterDescriptor Descriptor { get; }

        public ParameterName Name
        {
            get { return Descriptor.Name; }
        }

        public event Action<IUpdateValue> ValueUpdated
        {
            add { ((IUpdateValue)_cache).ValueUpdated += value; }
            remove { ((IUpdateValue)_cache).ValueUpdated -= value; }
        }

        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            ((IUpdateValue)_cache).SubscribeValueUpdatedNoImmediateCallback(valueUpdated);
        }

        public bool IsValued
        {
            get { return ((IUpdateValue)_cache).IsValued; }
        }

        public TextValue TextValue
        {
            get { return _cache.TextValue; }
        }

        public void UpdateValue()
        {
            ((IUpdateValue)_cache).UpdateValue();
        }

        public void UpdateValue(int priority)
        {
            ((IUpdateValue)_cache).UpdateValue(priority);
        }

        /// <summary>An array value whose elements all encode in the array's data type.</summary>
        public bool IsValidValue(TextValue value)
        {
            try
            {
                Descriptor.DataTypeDescriptor.WriteValueToStream(value, new Utility.MemoryDataStream(false, true));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetWriteConstraintString()
        {
            return string.Empty;
        }

        public void WriteValues(uint beginIndex, TextValue[] values, WriteFinishedDelegate writeFinished, int priority)
        {
            _cache.WriteValues(beginIndex, values, writeFinished, priority);
        }

        public void WriteValues(uint beginIndex, TextValue[] values)
        {
            _cache.WriteValues(beginIndex, values, null, 0);
        }
    }
}
