/*
 * Tracks the sensor, its status and the latest waveform number for a waveform stream, and how far
 * the waveform number advanced since the previous report. Setting WaveformNumber stores the new
 * number and then derives the difference from the old one, raising PropertyChanged for each.
 */
namespace BelvoRo.Core.Models {
    using System.ComponentModel;
    using BelvoRo.Core.ViewModels;

    public sealed class WaveformMetricsModel : INotifyPropertyChanged {
        uint? mSensor;
        uint? mWaveformNumber;
        uint mWaveformNumberDifference;
        WaveformSensorStatus mSensorStatus;

        public uint? Sensor {
            get { return mSensor; }
            set {
                mSensor = value;
                UpdateProperty("Sensor");
            }
        }

        public WaveformSensorStatus SensorStatus {
            get { return mSensorStatus; }
            set {
                mSensorStatus = value;
                UpdateProperty("SensorStatus");
            }
        }

        public uint? WaveformNumber {
            get { return mWaveformNumber; }
            set {
                var old = mWaveformNumber ?? 0;
                mWaveformNumber = value;
                // The old number, not a difference, is passed as the setter argument, so this must
                // run after mWaveformNumber is updated. A missing old number counts as 0, so a
                // first report of 5 gives a difference of 5; the difference event fires before the
                // WaveformNumber event.
                WaveformNumberDifference = old;
                UpdateProperty("WaveformNumber");
            }
        }

        public uint WaveformNumberDifference {
            get { return mWaveformNumberDifference; }
            private set {
                // Only a strictly larger new number gives a positive difference: 10 after 7 gives
                // 3, while a repeat, a lower number or a null new number gives 0.
                if (mWaveformNumber.HasValue && mWaveformNumber.Value > value) {
                    mWaveformNumberDifference = mWaveformNumber.Value - value;
                } else {
                    mWaveformNumberDifference = 0;
                }
                UpdateProperty("WaveformNumberDifference");
            }
        }

        public WaveformMetricsModel() {
            mSensor = null;
            mSensorStatus = WaveformSensorStatus.Unknown;
            mWaveformNumber = null;
            mWaveformNumberDifference = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
