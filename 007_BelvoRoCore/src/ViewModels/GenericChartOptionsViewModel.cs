using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using System;
using System.ComponentModel;
using System.Windows.Input; // For Commands

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Defines the genereic chart options view model.
    /// </summary>
    public sealed class GenericChartOptionsViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        #region Fields

        /// <summary>
        /// Defines the model instance.
        /// </summary>
        private GenericChartOptionsModel mModel;

        /// <summary>
        /// Defines the zoom extents command.
        /// </summary>
        private ICommand mZoomExtentsCommand;

        /// <summary>
        /// Occurs when the zoom extents have been requested.
        /// </summary>
        public event EventHandler<EventArgs> ZoomExtentsRequested;

        #endregion

        #region Commands

        /// <summary>
        /// Gets the zoom extents command.
        /// </summary>
        public ICommand ZoomExtentsCommand
        {
            get
            {
                // One command instance is created in the constructor and returned on every read,
                // so bindings never need a change notification for it.
                return mZoomExtentsCommand;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the cursor roll-overs are to be enabled.
        /// </summary>
        public bool IsRolloverEnabled
        {
            get
            {
                // No copy is kept here; every read goes to the model. Names raised by the model
                // are forwarded unchanged, so they reach the right binding only when they equal
                // these property names.
                return mModel.IsRolloverEnabled;
            }
            set
            {
                // The change is reported after the model is updated, so a listener reading the
                // property sees the new value. It is reported even when the value is unchanged.
                mModel.IsRolloverEnabled = value;
                UpdateProperty("IsRolloverEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tooltips associated with data series are to be enabled.
        /// </summary>
        public bool IsSeriesToolTipsEnabled
        {
            get
            {
                return mModel.IsSeriesToolTipsEnabled;
            }
            set
            {
                mModel.IsSeriesToolTipsEnabled = value;
                UpdateProperty("IsSeriesToolTipsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the metrics overlay is to be enabled.
        /// </summary>
        public bool IsMetricsOverlayEnabled
        {
            get
            {
                return mModel.IsMetricsOverlayEnabled;
            }
            set
            {
                mModel.IsMetricsOverlayEnabled = value;
                UpdateProperty("IsMetricsOverlayEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether zooming is to be enabled.
        /// </summary>
        public bool IsZoomEnabled
        {
            get
            {
                return mModel.IsZoomEnabled;
            }
            set
            {
                mModel.IsZoomEnabled = value;
                UpdateProperty("IsZoomEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether panning is to be enabled.
        /// </summary>
        public bool IsPanEnabled
        {
            get
            {
                return mModel.IsPanEnabled;
            }
            set
            {
                mModel.IsPanEnabled = value;
                UpdateProperty("IsPanEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the legend is to be enabled.
        /// </summary>
        public bool IsLegendEnabled
        {
            get
            {
                return mModel.IsLegendEnabled;
            }
            set
            {
                mModel.IsLegendEnabled = value;
                UpdateProperty("IsLegendEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the local configuration panel is to auto hide.
        /// </summary>
        public bool IsAutoHideLocalConfigurationsEnabled
        {
            get
            {
                return mModel.IsAutoHideLocalConfigurationsEnabled;
            }
            set
            {
                mModel.IsAutoHideLocalConfigurationsEnabled = value;
                UpdateProperty("IsAutoHideLocalConfigurationsEnabled");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericChartOptionsViewModel"/> class.
        /// </summary>
        public GenericChartOptionsViewModel()
        {
            // Create the model.
            mModel = new GenericChartOptionsModel();

            // Subscribe to the model property changed.
            mModel.PropertyChanged += OnModelPropertyChanged;

            // Create the commands.
            mZoomExtentsCommand = new RelayCommand(ExecuteZoomExtents, CanExecuteZoomExtents);
        }

        /// <summary>
        /// Occurs when an underlying model property has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notify that the property has changed.
            UpdateProperty(e.PropertyName);
        }

        /// <summary>
        /// Determines whether the zoom extents can be executed.
        /// </summary>
        /// <param name="parameter">A user defined parameter.</param>
        /// <returns>True if the zoom extents can be executed; otherwise, false.</returns>
        private bool CanExecuteZoomExtents(object parameter)
        {
            // The command is never disabled, so nothing has to raise CanExecuteChanged;
            // zoom-to-fit stays available even while zooming is turned off.
            return true;
        }

        /// <summary>
        /// Executes the zoom extents.
        /// </summary>
        /// <param name="parameter">A user defined parameter.</param>
        private void ExecuteZoomExtents(object parameter)
        {
            // Raise the event.
            if (this.ZoomExtentsRequested != null)
            {
                // The event carries no data, and with no subscriber the command does nothing.
                // Subscribers must do the zoom themselves, since this class holds no reference to
                // a chart.
                this.ZoomExtentsRequested(this, EventArgs.Empty);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates a property.
        /// </summary>
        /// <param name="propertyName">The property name to update.</param>
        private void UpdateProperty(string propertyName)
        {
            // PropertyChanged is null while nothing is subscribed, so changes made before binding
            // are reported to no one. The name passed must match a public property exactly for WPF
            // bindings to refresh.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ISupportsUserSettings Members

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="name">The settings name.</param>
        /// <returns>The user settings.</returns>
        public UserSettings GetSettings(string name)
        {
            // Create the settings instance.
            UserSettings settings = new UserSettings
            {
                Name = name
            };

            // Populate the settings.
            settings.Write("IsRolloverEnabled", this.IsRolloverEnabled);
            // These key strings must stay identical to the ones checked in RestoreFromSettings, or
            // a saved value is skipped on restore without error. All seven options are written on
            // every call, whatever their values.
            settings.Write("IsSeriesToolTipsEnabled", this.IsSeriesToolTipsEnabled);
            settings.Write("IsMetricsOverlayEnabled", this.IsMetricsOverlayEnabled);
            settings.Write("IsZoomEnabled", this.IsZoomEnabled);
            settings.Write("IsPanEnabled", this.IsPanEnabled);
            settings.Write("IsLegendEnabled", this.IsLegendEnabled);
            settings.Write("IsAutoHideLocalConfigurationsEnabled", this.IsAutoHideLocalConfigurationsEnabled);

            // return the settings.
            return settings;
        }

        /// <summary>
        /// Restore the values from the user settings.
        /// </summary>
        /// <param name="settings">The settings instance.</param>
        public void RestoreFromSettings(UserSettings settings)
        {
            // Restore the settings (if there).
            if (settings.Exists("IsRolloverEnabled"))
            {
                // A key absent from the settings leaves the current value in place, so partial
                // settings restore only what they hold. Each restored value goes through the
                // property setter, so listeners get one change notification per key found. A null
                // settings argument throws at the first Exists call.
                this.IsRolloverEnabled = settings.ReadBoolean("IsRolloverEnabled");
            }
            if (settings.Exists("IsSeriesToolTipsEnabled"))
            {
                this.IsSeriesToolTipsEnabled = settings.ReadBoolean("IsSeriesToolTipsEnabled");
            }
            if (settings.Exists("IsMetricsOverlayEnabled"))
            {
                this.IsMetricsOverlayEnabled = settings.ReadBoolean("IsMetricsOverlayEnabled");
            }
            if (settings.Exists("IsZoomEnabled"))
            {
                this.IsZoomEnabled = settings.ReadBoolean("IsZoomEnabled");
            }
            if (settings.Exists("IsPanEnabled"))
            {
                this.IsPanEnabled = settings.ReadBoolean("IsPanEnabled");
            }
            if (settings.Exists("IsLegendEnabled"))
            {
                this.IsLegendEnabled = settings.ReadBoolean("IsLegendEnabled");
            }
            if (settings.Exists("IsAutoHideLocalConfigurationsEnabled"))
            {
                this.IsAutoHideLocalConfigurationsEnabled = settings.ReadBoolean("IsAutoHideLocalConfigurationsEnabled");
            }
        }

        #endregion
    }
}
