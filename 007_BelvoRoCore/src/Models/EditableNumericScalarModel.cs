/*
 * Wraps a value-type number that ignores assignments until Initialize supplies its first value.
 * After that, each assignment to Value marks the model as changed and ValidateChange clears the
 * mark, so callers can tell whether an edit is pending.
 */
using System;
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public class EditableNumericScalarModel<T> : INotifyPropertyChanged where T : struct
    {
        private T mValue;
        public T Value
        {
            get { return mValue; }
            set
            {
                // Assignments made before Initialize are dropped silently, with no notification.
                if (mIsInitialized)
                {
                    mValue = value;
                    // Setting the marker one past mValueChangeCount makes HasValueChanged true;
                    // assigning the same value still counts as a change.
                    mLastValueChangeCount = mValueChangeCount + 1;
                    UpdateProperty("Value");
                    UpdateProperty("HasValueChanged");
                }
            }
        }

        private bool mIsInitialized;
        public bool HasValueChanged { get { return (mValueChangeCount != mLastValueChangeCount); } }
        public bool IsInitialized { get { return mIsInitialized; } }

        private uint mLastValueChangeCount;
        private uint mValueChangeCount;

        public EditableNumericScalarModel()
        {
            mValue = default(T);
            mValueChangeCount = 0;
            mLastValueChangeCount = 0;
        }

        public void ValidateChange()
        {
            mLastValueChangeCount = mValueChangeCount;
        }

        /// <summary>
        /// Takes effect only on the first call; later calls leave Value untouched.
        /// </summary>
        public void Initialize(T initialValue)
        {
            if (!mIsInitialized)
            {
                mValue = initialValue;
                ValidateChange();
                mIsInitialized = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void UpdateProperty(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
