/*
 * Read-only view model over a knock window model supplied by the caller, exposing the window
 * selection and index and delegating ToString to the model. Nothing in this class raises
 * PropertyChanged itself; the model field and UpdateProperty are protected so derived classes can
 * change the model and notify views.
 */
using System.ComponentModel;

using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public class KnockWindowViewModel : INotifyPropertyChanged
    {
        #region Protected Variables
        protected KnockWindowModel mModel;
        #endregion Protected Variables

        #region Properties

        public KnockWindowSelect KnockWindow
        {
            get
            {
                return (mModel.KnockWindow);
            }
        }

        public int Index
        {
            get
            {
                return (mModel.Index);
            }
        }

        #endregion Properties

        #region Constructor and Initializer
        public KnockWindowViewModel(KnockWindowModel model)
        {
            // The model is stored as given, without a null check; a null model makes KnockWindow,
            // Index and ToString throw NullReferenceException.
            mModel = model;
        }
        #endregion Constructor and Initializer

        #region Public Methods
        /// <summary>
        /// Display text comes entirely from the model, so views that render this object as text
        /// show the model's own ToString output.
        /// </summary>
        public override string ToString()
        {
            return (mModel.ToString());
        }
        #endregion Public Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
