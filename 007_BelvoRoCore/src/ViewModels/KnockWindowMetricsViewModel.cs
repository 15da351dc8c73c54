/*
 * Wraps a privately created knock-window metrics model whose fields are all nullable, exposing
 * each field as a plain value plus an availability flag. The Update methods only write into the
 * model. Notification comes back through the model's PropertyChanged event, which this class turns
 * into change events for both the value property and its matching flag. Clear sends null through
 * the same update path, so bound views see the affected fields drop to 0 and be reported
 * unavailable.
 */
using BelvoRo.Core.Models;
using System.ComponentModel;


namespace BelvoRo.Core.ViewModels
{
    public sealed class KnockWindowMetricsViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        /// <summary>
        /// Created once in the constructor and never replaced, so the single event subscription
        /// made there stays attached to the model this class reads from.
        /// </summary>
        private KnockWindowMetricsModel mKnockWindowMetrics;
        #endregion

        #region Accessors
        /// <summary>
        /// Each value accessor falls back to 0 when the model field is null, because bindings need
        /// a non-nullable type; since 0 can also be a real reading, views must check the paired
        /// flag. For example, a null EventNumber gives EventNumber 0 with IsEventNumberAvailable
        /// false, while a stored 0 gives EventNumber 0 with the flag true.
        /// </summary>
        public uint EventNumber => mKnockWindowMetrics.EventNumber ?? 0;
        public bool IsEventNumberAvailable => mKnockWindowMetrics.EventNumber != null;

        public uint EventNumberDifference => mKnockWindowMetrics.EventNumberDifference ?? 0;
        public bool IsEventNumberDifferenceAvailable => mKnockWindowMetrics.EventNumberDifference != null;

        public int Sensor => mKnockWindowMetrics.Sensor ?? 0;
        public bool IsSensorAvailable => mKnockWindowMetrics.Sensor != null;

        public int Cylinder => mKnockWindowMetrics.Cylinder ?? 0;
        public bool IsCylinderAvailable => mKnockWindowMetrics.Cylinder != null;

        public int NumberOfSamples => mKnockWindowMetrics.NumberOfSamples ?? 0;
        public bool IsNumberOfSamplesAvailable => mKnockWindowMetrics.NumberOfSamples != null;

        /// <summary>
        /// Angles share the same fallback, so a missing start or stop angle reads as 0.0 and only
        /// the availability flag distinguishes it from a window at angle zero.
        /// </summary>
        public double StartAngle => mKnockWindowMetrics.StartAngle ?? 0;
        public bool IsStartAngleAvailable => mKnockWindowMetrics.StartAngle != null;

        public double StopAngle => mKnockWindowMetrics.StopAngle ?? 0;
        public bool IsStopAngleAvailable => mKnockWindowMetrics.StopAngle != null;

        public int SamplingFrequency => mKnockWindowMetrics.SamplingFrequency ?? 0;
        public bool IsSamplingFrequencyAvailable => mKnockWindowMetrics.SamplingFrequency != null;

        public double Integral => mKnockWindowMetrics.Integral ?? 0;
        public bool IsIntegralAvailable => mKnockWindowMetrics.Integral != null;

        public double Mean => mKnockWindowMetrics.Mean ?? 0;
        public bool IsMeanAvailable => mKnockWindowMetrics.Mean != null;

        public double Peak => mKnockWindowMetrics.Peak ?? 0;
        public bool IsPeakAvailable => mKnockWindowMetrics.Peak != null;

        public double KnockRatio => mKnockWindowMetrics.KnockRatio ?? 0;
        public bool IsKnockRatioAvailable => mKnockWindowMetrics.KnockRatio != null;

        public double KnockSaturation => mKnockWindowMetrics.KnockSaturation ?? 0;
        public bool IsKnockSaturationAvailable => mKnockWindowMetrics.KnockSaturation != null;
        #endregion Accessors

        #region Constructor
        /// <summary>
        /// The subscription is made right after the model is created and before any update method
        /// can run, so no model change happens without this class hearing about it.
        /// </summary>
        public KnockWindowMetricsViewModel()
        {
            mKnockWindowMetrics = new KnockWindowMetricsModel();
            mKnockWindowMetrics.PropertyChanged += OnKnockWindowMetricsPropertyChanged;
        }
        #endregion Constructors

        #region EventHandlers
        /// <summary>
        /// Translates a model property name into this class's own notifications by comparing
        /// literal strings; a name that matches no branch is ignored, so renaming a model property
        /// without changing the string here silently stops its notifications.
        /// </summary>
        void OnKnockWindowMetricsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EventNumber")
            {
                // Both names are raised because the value accessor and the availability flag read
                // the same model field, and either may change when that field goes between null
                // and non-null.
                UpdateProperty("EventNumber");
                UpdateProperty("IsEventNumberAvailable");
            }
            else if (e.PropertyName == "EventNumberDifference")
            {
                UpdateProperty("EventNumberDifference");
                UpdateProperty("IsEventNumberDifferenceAvailable");
            }
            else if (e.PropertyName == "Sensor")
            {
                UpdateProperty("Sensor");
                UpdateProperty("IsSensorAvailable");
            }
            else if (e.PropertyName == "Cylinder")
            {
                UpdateProperty("Cylinder");
                UpdateProperty("IsCylinderAvailable");
            }
            else if (e.PropertyName == "NumberOfSamples")
            {
                UpdateProperty("NumberOfSamples");
                UpdateProperty("IsNumberOfSamplesAvailable");
            }
            else if (e.PropertyName == "StartAngle")
            {
                UpdateProperty("StartAngle");
                UpdateProperty("IsStartAngleAvailable");
            }
            else if (e.PropertyName == "StopAngle")
            {
                UpdateProperty("StopAngle");
                UpdateProperty("IsStopAngleAvailable");
            }
            else if (e.PropertyName == "SamplingFrequency")
            {
                UpdateProperty("SamplingFrequency");
                UpdateProperty("IsSamplingFrequencyAvailable");
            }
            else if (e.PropertyName == "Integral")
            {
                UpdateProperty("Integral");
                UpdateProperty("IsIntegralAvailable");
            }
            else if (e.PropertyName == "Mean")
            {
                UpdateProperty("Mean");
                UpdateProperty("IsMeanAvailable");
            }
            else if (e.PropertyName == "Peak")
            {
                UpdateProperty("Peak");
                UpdateProperty("IsPeakAvailable");
            }
            else if (e.PropertyName == "KnockRatio")
            {
                UpdateProperty("KnockRatio");
                UpdateProperty("IsKnockRatioAvailable");
            }
            else if (e.PropertyName == "KnockSaturation")
            {
                UpdateProperty("KnockSaturation");
                UpdateProperty("IsKnockSaturationAvailable");
            }
        }
        #endregion EventHandlers

        #region Public Methods
        /// <summary>
        /// The update methods raise nothing themselves; views are told about the change only if the
        /// model raises PropertyChanged for the assignment, which then arrives in
        /// OnKnockWindowMetricsPropertyChanged.
        /// </summary>
        public void UpdateEventNumber(uint? value) => mKnockWindowMetrics.EventNumber = value;

        public void UpdateSensor(int? value) => mKnockWindowMetrics.Sensor = value;

        public void UpdateCylinder(int? value) => mKnockWindowMetrics.Cylinder = value;

        public void UpdateNumberOfSamples(int? value) => mKnockWindowMetrics.NumberOfSamples = value;

        public void UpdateStartAngle(double? value) => mKnockWindowMetrics.StartAngle = value;

        public void UpdateStopAngle(double? value) => mKnockWindowMetrics.StopAngle = value;

        public void UpdateSamplingFrequency(int? value) => mKnockWindowMetrics.SamplingFrequency = value;

        public void UpdateIntegral(double? value) => mKnockWindowMetrics.Integral = value;

        public void UpdateMean(double? value) => mKnockWindowMetrics.Mean = value;

        public void UpdatePeak(double? value) => mKnockWindowMetrics.Peak = value;

        public void UpdateKnockRatio(double? value) => mKnockWindowMetrics.KnockRatio = value;

        public void UpdateKnockSaturation(double? value) => mKnockWindowMetrics.KnockSaturation = value;

        /// <summary>
        /// Passes null through the update methods rather than rebuilding the model, so the existing
        /// subscription stays attached and each reset field produces the usual pair of
        /// notifications.
        /// </summary>
        public void Clear()
        {
            UpdateEventNumber(null);
            UpdateSensor(null);
            UpdateCylinder(null);
            UpdateNumberOfSamples(null);
            UpdateStartAngle(null);
            UpdateStopAngle(null);
            UpdateSamplingFrequency(null);
            UpdateIntegral(null);
            UpdateMean(null);
            UpdatePeak(null);
            UpdateKnockRatio(null);
            UpdateKnockSaturation(null);
        }
        #endregion Public Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with this view model as the sender; when no handler is attached
        /// the call does nothing.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
