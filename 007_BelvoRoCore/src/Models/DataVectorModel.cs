/*
 * Holds a named vector of doubles with units for data binding. Write replaces the contents through
 * the private Values setter and Clear empties it, and each of these raises PropertyChanged for
 * Values and Count and then DataChanged. Reads through Values, the indexer or enumeration all use
 * the same backing array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.Models
{
    public class DataVectorModel : IEnumerable<Double>, INotifyPropertyChanged
    {
        /// <summary>
        /// Never null once constructed. The Values setter swaps in a new array only when the length
        /// changes and otherwise overwrites the existing array in place.
        /// </summary>
        private Double[] mValues;
        private String mUnits;
        private String mName;

        /// <summary>
        /// Raised after the property notifications on every Write or Clear, even when the new
        /// values equal the old ones.
        /// </summary>
        public event EventHandler<EventArgs> DataChanged;

        public String Name
        {
            get { return mName; }
            set
            {
                mName = value;
                UpdateProperty("Name");
            }
        }

        public String Units
        {
            get { return mUnits; }
            set
            {
                mUnits = value;
                UpdateProperty("Units");
            }
        }

        public IEnumerable<Double> Values
        {
            get { return mValues; }
            private set
            {
                if (value == null)
                {
                    mValues = new Double[0];
                }
                else if (mValues.Length != value.Count())
                {
                    // Count() and ToArray() each enumerate the source, so a lazy sequence is
                    // walked more than once. For example, writing 5 values into a 3-element vector
                    // allocates a new 5-element array.
                    mValues = new Double[value.Count()];
                    Array.Copy(value.ToArray(), 0, mValues, 0, mValues.Length);
                }
                else
                {
                    Array.Copy(value.ToArray(), 0, mValues, 0, mValues.Length);
                }
                UpdateProperty("Values");
                UpdateProperty("Count");
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
        }

        public Int32 Count
        {
            get { return (mValues == null) ? 0 : mValues.Length; }
        }

        public Double this[Int32 index]
        {
            get { return mValues[index]; }
        }

        /// <summary>
        /// length sets only the initial size; a later Write with a different count resizes the
        /// vector.
        /// </summary>
        public DataVectorModel(String name, Int32 length) : base()
        {
            Name = name;
            mValues = new Double[length];
        }

        public void Write(IEnumerable<Double> values)
        {
            Values = values;
        }

        public void Clear()
        {
            Values = null;
        }

        // Event to notify changes in the state of the instance
        public event PropertyChangedEventHandler PropertyChanged;

        // Notify listeners that a change has occurred
        private void UpdateProperty(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IEnumerator<double> GetEnumerator()
        {
            return mValues.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
