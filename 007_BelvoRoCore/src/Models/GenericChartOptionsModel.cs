using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Generic chart options model.
    /// </summary>
    public sealed class GenericChartOptionsModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Gets or sets if rollover behaviors are enabled.
        /// </summary>
        private bool mIsRolloverEnabled;

        /// <summary>
        /// Gets or sets if series tool tips are enabled.
        /// </summary>
        private bool mIsSeriesToolTipsEnabled;

        /// <summary>
        /// Gets or sets if metric overlay's are enabled.
        /// </summary>
        private bool mIsMetricsOverlayEnabled;

        /// <summary>
        /// Gets or sets if zoom is enabled.
        /// </summary>
        private bool mIsZoomEnabled;

        /// <summary>
        /// Gets or sets if pan is enabled.
        /// </summary>
        private bool mIsPanEnabled;

        /// <summary>
        /// Gets or sets if the legend is enabled.
        /// </summary>
        private bool mIsLegendEnabled;

        /// <summary>
        /// Gets or sets if the auto-hide mode for local toolbars is enabled.
        /// </summary>
        private bool mIsAutoHideLocalConfigurationsEnabled;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets if rollover behaviors are enabled.
        /// </summary>
        public bool IsRolloverEnabled
        {
            get { return mIsRolloverEnabled; }
            set
            {
                // The change event is raised on every assignment, even when the value is
                // unchanged. The same holds for every setter in this class.
                mIsRolloverEnabled = value;
                // The name string must match the property name exactly, or bound views will not
                // refresh.
                UpdateProperty("IsRolloverEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if series tool tips are enabled.
        /// </summary>
        public bool IsSeriesToolTipsEnabled
        {
            get { return mIsSeriesToolTipsEnabled; }
            set
            {
                mIsSeriesToolTipsEnabled = value;
                UpdateProperty("IsSeriesToolTipsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if metric overlay's are enabled.
        /// </summary>
        public bool IsMetricsOverlayEnabled
        {
            get { return mIsMetricsOverlayEnabled; }
            set
            {
                mIsMetricsOverlayEnabled = value;
                UpdateProperty("IsMetricsOverlayEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if zoom is enabled.
        /// </summary>
        public bool IsZoomEnabled
        {
            get { return mIsZoomEnabled; }
            set
            {
                mIsZoomEnabled = value;
                UpdateProperty("IsZoomEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if pan is enabled.
        /// </summary>
        public bool IsPanEnabled
        {
            get { return mIsPanEnabled; }
            set
            {
                mIsPanEnabled = value;
                UpdateProperty("IsPanEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if the legend is enabled.
        /// </summary>
        public bool IsLegendEnabled
        {
            get { return mIsLegendEnabled; }
            set
            {
                mIsLegendEnabled = value;
                UpdateProperty("IsLegendEnabled");
            }
        }

        /// <summary>
        /// Gets or sets if the auto-hide mode for local toolbars is enabled.
        /// </summary>
        public bool IsAutoHideLocalConfigurationsEnabled
        {
            get { return mIsAutoHideLocalConfigurationsEnabled; }
            set
            {
                mIsAutoHideLocalConfigurationsEnabled = value;
                UpdateProperty("IsAutoHideLocalConfigurationsEnabled");
            }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of a <see cref="GenericChartOptionsModel"/> object with default values.
        /// </summary>
        public GenericChartOptionsModel()
        {
            // Rollover and series tool tips are not set here, so they start disabled through the
            // field default of false. The setters run during construction, but no handler can be
            // attached yet, so these events reach nobody.
            IsMetricsOverlayEnabled = true;
            IsZoomEnabled = true;
            IsPanEnabled = true;
            IsLegendEnabled = true;
            // This is the same value as the field default. The assignment only raises an event
            // that nothing can observe yet.
            IsAutoHideLocalConfigurationsEnabled = false;
        }

        #endregion Constructor(s)

        #region Event(s)

        /// <summary>
        /// Raised once per setter call with that property's name. No handler is required.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event(s)

        #region Private Method(s)

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        private void UpdateProperty(string propertyName)
        {
            // The null-conditional call reads the handler once. An unsubscribed event raises
            // nothing, and a handler removed concurrently does not cause a null reference.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Method(s)
    }
}
