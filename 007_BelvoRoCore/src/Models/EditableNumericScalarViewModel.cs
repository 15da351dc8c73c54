using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Allows one pending edit at a time. A new value is taken only after the previous one was
    /// accepted, and the prior value is kept for Revert.
    /// </summary>
    public class EditableNumericScalarViewModel<T> : INotifyPropertyChanged where T : struct
    {
        #region Fields

        private EditableNumericScalarModel<T> mModel;
        private T mLastValidatedValue;
        private bool mHasAcceptedChange;

        #endregion

        #region Properties

        /// <summary>
        /// This is the property to access the model data.
        /// </summary>
        public T Value
        {
            get { return mModel.Value; }
            set
            {
                // Writes are ignored while a change is pending. For example, with 5 accepted,
                // setting 7 makes it pending, setting 9 is ignored, and Revert restores 5.
                if (mHasAcceptedChange)
                {
                    // This snapshot must be taken before the overwrite, because Revert restores
                    // it.
                    mLastValidatedValue = mModel.Value;
                    // No notification is raised here. HasChangeBeenAccepted and CanEdit are
                    // announced only from OnModelPropertyChanged.
                    mHasAcceptedChange = false;
                    mModel.Value = value;
                }
            }
        }

        /// <summary>
        /// This flag determines if the data value has changed.
        /// </summary>
        public bool HasValueChanged { get { return mModel.HasValueChanged; } }

        /// <summary>
        /// This flag determines if the current (potentially updated) value has been accepted.
        /// </summary>
        public bool HasChangeBeenAccepted { get { return mHasAcceptedChange; } }

        /// <summary>
        /// This flag determines if the data has been initialized.
        /// </summary>
        public bool IsInitialized { get { return mModel.IsInitialized; } }

        /// <summary>
        /// This flag determines if the model can be edited.
        /// </summary>
        public bool CanEdit { get { return IsInitialized && HasChangeBeenAccepted; } }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor performs the following steps:
        ///  1) Construct the model.
        ///  2) Set the flag to indicate that a change was accepted.
        ///  3) Register an event handler for property changes on the model.
        /// </summary>
        public EditableNumericScalarViewModel()
        {
            mModel = new EditableNumericScalarModel<T>();
            // This gives Revert a baseline even before any edit.
            mLastValidatedValue = mModel.Value;
            mHasAcceptedChange = true;

            mModel.PropertyChanged += OnModelPropertyChanged;
        }

        #endregion

        #region Event Handlers

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(e.PropertyName);
            // These are derived from local state, so they are re-raised with every model change.
            UpdateProperty("HasChangeBeenAccepted");
            UpdateProperty("CanEdit");
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method validates the most recent change to the current data value.
        /// </summary>
        public void ValidateChange()
        {
            mModel.ValidateChange();
            mHasAcceptedChange = true;
            UpdateProperty("HasValueChanged");
            UpdateProperty("HasChangeBeenAccepted");
            UpdateProperty("CanEdit");
        }

        /// <summary>
        /// This method reverts the current data value to not updated and valid flags,
        /// and updates the current data value to the last valid value (explicit rejection).
        /// </summary>
        public void Revert()
        {
            // With no pending change, Revert does nothing.
            if (!mHasAcceptedChange)
            {
                mModel.Value = mLastValidatedValue;
                // Accepting the restored value reopens editing.
                ValidateChange();
            }
        }

        /// <summary>
        /// This method initializes the model.
        /// </summary>
        /// <param name="initialValue">The desired value.</param>
        public void Initialize(T initialValue)
        {
            mModel.Initialize(initialValue);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
