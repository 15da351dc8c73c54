// Stands in for the Obtanix SDK (Obtanix.Settings): the value of one setting held by a settings file: always valued,
// and written at once. Array elements are checked against the element type as they are written.
using System;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Settings
{
    internal class SettingValueCache : IBasicParameterValueCache, IArrayParameterValueCache
    {
        readonly ParameterDescriptor _descriptor;

        public SettingValueCache(ParameterDescriptor descriptor, TextValue value)
        {
            _descriptor = descriptor;
            TextValue = value;
        }

        public event Action<IUpdateValue> ValueUpdated;

        public TextValue TextValue { get; private set; }

        public bool IsValued
        {
            get { return true; }
        }

        public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
        {
            ValueUpdated += valueUpdated;
        }

        public void UpdateValue()
        {
            ValueUpdated?.Invoke(this);
        }

        public void UpdateValue(int priority)
        {
            UpdateValue();
        }

        public void WriteValue(TextValue value, WriteFinishedDelegate writeFinished, int priority, object writeLock)
        {
            Store(value);
            writeFinished?.Invoke(true);
        }

        /// <summary>Replaces the elements from beginIndex on; refuses values that do not fit the array or its element type.</summary>
        public void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null)
        {
            var elements = (TextValue[])TextValue.Elements.Clone();
            if (beginIndex + newValues.Length > elements.Length)
                throw new ArgumentException(string.Format("{0} has {1} elements; {2} values from index {3} do not fit.",
                    _descriptor.Name.DisplayName, elements.Length, newValues.Length, beginIndex));
            var elementType = ((IArrayDescriptor)_descriptor.DataTypeDescriptor).DeviceDataType;
            for (int i = 0; i < newValues.Length; i++)
            {
                try
                {
                    elementType.WriteValueToStream(newValues[i], new Utility.MemoryDataStream(false, true));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    throw new ArgumentException(string.Format("Value {0} is not valid for element {1} of {2}.", newValues[i], beginIndex + i, _descriptor.Name.DisplayName));
                }
                elements[beginIndex + i] = newValues[i];
            }
            Store(new TextValue(elements));
            writeFinished?.Invoke(true);
        }

        public void AbortWriteRequest()
        {
        }

        public void Dispose()
        {
        }

        void Store(TextValue value)
        {
            TextValue = value;
            ValueUpdated?.Invoke(this);
        }
    }
}
