using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// This class contains all metadata (not data) associated with a particular
    /// Obtanix shared memory region.
    /// </summary>
    public class SharedMemoryRegionData<T> : INotifyPropertyChanged
    {
        // Metadata
        private string mName;
        private string mReference;
        private string mUnits;

        // Data
        private T mValue;
        /// <summary>
        /// This is fixed at construction and is what Reset restores.
        /// </summary>
        private T mDefaultValue;
        private bool mIsDataValid;

        /// <summary>
        /// This is the user-friendly name for this data, for example: "T287".
        /// </summary>
        public string Name { get { return mName; } }

        /// <summary>
        /// This is a formatted string that describes the path to this data.
        /// </summary>
        public string Reference { get { return mReference; } }

        /// <summary>
        /// This is the formatted string corresponding to the units of magnitude.
        /// </summary>
        public string Units { get { return mUnits; } }

        /// <summary>
        /// This is the current value.
        /// </summary>
        public T Value
        {
            get { return mValue; }
            private set
            {
                mValue = value;
                UpdateProperty("Value");
            }
        }

        /// <summary>
        /// This is the default value.
        /// </summary>
        public T DefaultValue { get { return mDefaultValue; } }

        /// <summary>
        /// This flag determines if the most recent data are valid.
        /// </summary>
        public bool IsDataValid
        {
            get { return mIsDataValid; }
            private set 
            {
                mIsDataValid = value;
                UpdateProperty("IsDataValid");
            }
        }

        /// <summary>
        /// This first constructor performs the following steps:
        ///  1) Set up all appropriate properties.
        ///  2) Set the value equal to the default value (data are invalid by default).
        /// </summary>
        /// <param name="name">The name of the shared memory variable.</param>
        /// <param name="reference">The region reference.</param>
        /// <param name="units">The units of magnitude.</param>
        /// <param name="defaultValue">The default value.</param>
        public SharedMemoryRegionData(string name, string reference, string units, T defaultValue)
        {
            mName = name;
            mReference = reference;
            mUnits = units;
            mValue = defaultValue;
            mDefaultValue = defaultValue;
            // The first constructor starts as invalid, with Value holding the default, until the
            // first Update call.
            mIsDataValid = false;
        }

        /// <summary>
        /// This second constructor performs the following steps:
        ///  1) Set up all appropriate properties.
        ///  2) Set the value equal to the parameter.
        /// </summary>
        /// <param name="name">The name of the shared memory variable.</param>
        /// <param name="reference">The region reference.</param>
        /// <param name="units">The units of magnitude.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="value">The explicit initial value to be used.</param>
        public SharedMemoryRegionData(string name, string reference, string units, T defaultValue, T value)
        {
            mName = name;
            mReference = reference;
            mUnits = units;
            mValue = value;
            mDefaultValue = defaultValue;
            // The second constructor counts the explicit value as valid data from the start.
            mIsDataValid = true;
        }

        /// <summary>
        /// This method updates the current value.
        /// </summary>
        /// <param name="value">The new value.</param>
        public void Update(T value)
        {
            // Value raises its notification on every call, even when the value is unchanged, so
            // displays refresh on each update.
            Value = value;

            // Validity is raised only on the invalid-to-valid transition. Value is set first, so a
            // handler of IsDataValid already sees the new value.
            if (!IsDataValid)
                IsDataValid = true;
        }

        /// <summary>
        /// This method resets the current value back to the default value.
        /// </summary>
        public void Reset()
        {
            // The default is restored before validity drops, so an IsDataValid handler sees the
            // default rather than stale data.
            Value = DefaultValue;

            if (IsDataValid)
                IsDataValid = false;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
