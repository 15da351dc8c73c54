using System.ComponentModel;
using System.Windows.Input;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// Base of the tabs whose charts follow a user view (Overview, Monitor). This program's windows show no chart,
    /// so a selected user view is only remembered: its name shows in the tab's View Name box and is saved at exit.
    /// </summary>
    public abstract class UserViewChartsViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        private UserSettings mLastSelectedUserView;
        private ICommand mSetViewCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Selects the user view given as parameter (UserSettings); null leaves the selection as it is.
        /// </summary>
        public ICommand SetViewCommand => mSetViewCommand;
        #endregion Commands

        #region Accessors
        /// <summary>
        /// The name of the user view selected last, shown in the tab's View Name box.
        /// </summary>
        public string LastSelectedUserViewName => mLastSelectedUserView?.Name;
        #endregion Accessors

        #region Constructors
        protected UserViewChartsViewModel()
        {
            mSetViewCommand = new RelayCommand(ExecuteSetView);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// The name of the user view selected last, or null when none was.
        /// </summary>
        public string GetLastSelectedUserViewName()
        {
            return LastSelectedUserViewName;
        }
        #endregion Public Methods

        #region Command Methods
        private void ExecuteSetView(object parameter)
        {
            // MainWindow passes null for a saved view that no longer exists.
            if (parameter is UserSettings userView)
            {
                mLastSelectedUserView = userView;
                UpdateProperty(nameof(LastSelectedUserViewName));
            }
        }
        #endregion Command Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
}
