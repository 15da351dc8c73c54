/*
 * Holds the latest waveform metrics for binding: sensor number, sensor status, waveform number,
 * and a waveform number difference read from the model. The update methods write into a
 * WaveformMetricsModel. That model's PropertyChanged events are mapped back to this class's
 * properties. Each nullable value is paired with an availability flag, so bindings can tell a
 * missing value from 0. Clear and UpdateFrom reuse the same update methods, so every change goes
 * through the model and its notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class WaveformMetricsViewModel : INotifyPropertyChanged
    {
        //--- Variables ------------------------------------------------------- 
        WaveformMetricsModel            mMetrics            = null;

        #region Constructor

        public WaveformMetricsViewModel()
        {
            mMetrics                                       = new WaveformMetricsModel();
            // Without this subscription, model changes would never reach this class's bindings.
            mMetrics.PropertyChanged                   += OnWaveformMetricsPropertyChanged;            
        }

        #endregion // Constructor

        //--------------------------------------------------------------------- 

        #region Public Properties

        public uint Sensor
        {
            get
            {
                // A missing sensor reads as 0, which looks the same as a real sensor 0.
                // IsSensorAvailable tells the two apart.
                return mMetrics.Sensor != null ? mMetrics.Sensor.GetValueOrDefault() : 0;
            }
        }

        public bool IsSensorAvailable
        {
            get
            {
                return mMetrics.Sensor != null;
            }
        }

        public WaveformSensorStatus SensorStatus
        {
            get
            {
                return mMetrics.SensorStatus;
            }
        }

        public uint WaveformNumber
        {
            get
            {
                // As with Sensor, a missing waveform number reads as 0. Check
                // IsWaveformNumberAvailable to tell a missing value from a real 0.
                return mMetrics.WaveformNumber != null ? mMetrics.WaveformNumber.GetValueOrDefault() : 0;
            }
        }

        public uint WaveformNumberDifference
        {
            get
            {
                // Passed straight through, with no availability flag and no null handling here.
                return mMetrics.WaveformNumberDifference;
            }
        }

        public bool IsWaveformNumberAvailable
        {
            get
            {
                return mMetrics.WaveformNumber != null;
            }
        }

        #endregion // Public Properties

        //--------------------------------------------------------------------- 

        #region Event Handlers

        // Pass Through Waveform Model Property Changes
        private void OnWaveformMetricsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sensor and waveform number changes also raise their availability flag, because both
            // come from the same nullable value. Property names not listed here are ignored.
            if (e.PropertyName == "Sensor")
            {
                UpdateProperty("Sensor");
                UpdateProperty("IsSensorAvailable");
            }
            else if (e.PropertyName == "WaveformNumber")
            {
                UpdateProperty("WaveformNumber");
                UpdateProperty("IsWaveformNumberAvailable");
            }
            else if (e.PropertyName == "WaveformNumberDifference")
            {
                UpdateProperty("WaveformNumberDifference");
            }
            else if (e.PropertyName == "SensorStatus")
            {
                UpdateProperty("SensorStatus");
            }           
        }

        #endregion // Event Handlers  

        //--------------------------------------------------------------------- 

        #region Public Methods

        public void UpdateSensor(uint? value)
        {
            mMetrics.Sensor = value;
        }

        public void UpdateSensorStatus(Byte? value)
        {
            if (value != null)
            {
                // The raw byte is cast straight to the enum, so a byte with no named member still
                // becomes that numeric enum value. Null maps to Unknown.
                mMetrics.SensorStatus = (WaveformSensorStatus)value.GetValueOrDefault();
            }
            else
            {
                mMetrics.SensorStatus = WaveformSensorStatus.Unknown;
            }
        }

        public void UpdateWaveformNumber(uint? value)
        {
            mMetrics.WaveformNumber = value;
        }

        public void Clear()
        {
            // Each write goes through the model, and its notifications reach subscribers through
            // the handler above.
            UpdateSensor(null);
            UpdateWaveformNumber(null);
            UpdateSensorStatus(null);
        }

        public void UpdateFrom(WaveformMetricsViewModel metrics)
        {
            // Note: If the parameter is null, the metrics 
            // are effectively cleared
            if (metrics == null)
            {
                Clear();
            }
            else
            {
                // The source's getters turn missing values into 0, so its availability flags decide
                // whether a missing sensor or waveform number is passed on as null.
                UpdateSensor(metrics.IsSensorAvailable ? metrics.Sensor : (uint?)null);
                UpdateWaveformNumber(metrics.IsWaveformNumberAvailable ? metrics.WaveformNumber : (uint?)null);
                // Status is never null here. It is copied as its byte value and cast back, so
                // UpdateSensorStatus never takes its null branch from this path.
                UpdateSensorStatus((Byte)metrics.SensorStatus);
            }
        }

        #endregion // Public Methods

        //--------------------------------------------------------------------- 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // Does nothing when no one has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}
