using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// Base of the tabs whose charts follow a user view (Overview, Monitor). A chart is built when it is first asked
    /// for, by the view that shows it; from then on it takes the tab's new data and the selected user view.
    /// </summary>
    public abstract class UserViewChartsViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        private List<ISupportsUserSettings> mUserSettingsCharts;
        private UserSettings mLastSelectedUserView;
        private ICommand mSetViewCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Applies the user view given as parameter (UserSettings) to every chart; null leaves them as they are.
        /// </summary>
        public ICommand SetViewCommand => mSetViewCommand;
        #endregion Commands

        #region Accessors
        /// <summary>
        /// The name of the user view applied last, shown in the tab's View Name box.
        /// </summary>
        public string LastSelectedUserViewName => mLastSelectedUserView?.Name;
        #endregion Accessors

        #region Constructors
        protected UserViewChartsViewModel()
        {
            mUserSettingsCharts = new List<ISupportsUserSettings>();
            mSetViewCommand = new RelayCommand(ExecuteSetView);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// The name of the user view applied last, or null when none was.
        /// </summary>
        public string GetLastSelectedUserViewName()
        {
            return LastSelectedUserViewName;
        }
        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Returns the chart, building it first when it does not exist yet; a chart with user settings starts in the
        /// user view applied last.
        /// </summary>
        protected T GetChart<T>(ref T chart, Func<T> createChart) where T : class
        {
            if (chart == null)
            {
                chart = createChart();
                if (chart is ISupportsUserSettings userSettingsChart)
                {
                    mUserSettingsCharts.Add(userSettingsChart);
                    if (mLastSelectedUserView != null)
                    {
                        userSettingsChart.RestoreFromSettings(mLastSelectedUserView);
                    }
                }
            }
            return chart;
        }
        #endregion Protected Methods

        #region Command Methods
        private void ExecuteSetView(object parameter)
        {
            // MainWindow passes null for a saved view that no longer exists.
            if (parameter is UserSettings userView)
            {
                mLastSelectedUserView = userView;
                foreach (ISupportsUserSettings chart in mUserSettingsCharts)
                {
                    chart.RestoreFromSettings(userView);
                }
                UpdateProperty(nameof(LastSelectedUserViewName));
            }
        }
        #endregion Command Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
}
