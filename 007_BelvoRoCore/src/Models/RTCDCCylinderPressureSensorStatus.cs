/*
 * Holds the eight fault flags of a cylinder pressure sensor, decoded from one status byte in which
 * each bit stands for one fault. Update splits a byte into the eight boolean properties, and
 * GetBitPackedValue rebuilds the byte from them, so a byte passed through Update comes back
 * unchanged. Each property setter is private and raises PropertyChanged, so outside code changes
 * state only through Update and can listen for changes to each flag.
 */
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public sealed class RTCDCCylinderPressureSensorStatus : INotifyPropertyChanged
    {
        #region Numeric Definitions

        /// <summary>
        /// Zero means no bit is set, so it marks the valid state; Update does not test it as a
        /// mask, because any value ANDed with zero is zero.
        /// </summary>
        public const byte SENSOR_VALID_STATUS_BYTE_VALUE = 0x00;
        /// <summary>
        /// Each remaining mask is a distinct single bit from 0x01 to 0x80, so the eight masks cover
        /// the whole byte and every byte value maps to exactly one combination of flags.
        /// </summary>
        public const byte SENSOR_OPEN_CIRCUIT_STATUS_BYTE_VALUE = 0x01;
        public const byte SENSOR_SHORT_CIRCUIT_STATUS_BYTE_VALUE = 0x02;
        public const byte SENSOR_NOISE_STATUS_BYTE_VALUE = 0x04;
        public const byte SENSOR_DRIFTED_LOW_STATUS_BYTE_VALUE = 0x08;
        public const byte SENSOR_DRIFTED_HIGH_STATUS_BYTE_VALUE = 0x10;
        public const byte SENSOR_PEGGING_ERROR_STATUS_BYTE_VALUE = 0x20;
        public const byte SENSOR_DATA_VALIDITY_SUSPECT_STATUS_BYTE_VALUE = 0x40;
        public const byte SENSOR_NON_RESPONSIVE_STATUS_BYTE_VALUE = 0x80;

        #endregion

        #region Private Fields

        private bool mOpenCircuit;
        private bool mShortCircuit;
        private bool mNoise;
        private bool mDriftedLow;
        private bool mDriftedHigh;
        private bool mPeggingError;
        private bool mDataValiditySuspect;
        private bool mSensorNonResponsive;

        #endregion

        #region Public Properties

        public bool OpenCircuit
        {
            get { return mOpenCircuit; }
            // The setter raises PropertyChanged on every assignment, even when the new value
            // equals the old one; the other seven setters work the same way.
            private set
            {
                mOpenCircuit = value;
                UpdateProperty("OpenCircuit");
            }
        }

        public bool ShortCircuit
        {
            get { return mShortCircuit; }
            private set
            {
                mShortCircuit = value;
                UpdateProperty("ShortCircuit");
            }
        }

        public bool Noise
        {
            get { return mNoise; }
            private set
            {
                mNoise = value;
                UpdateProperty("Noise");
            }
        }

        public bool DriftedLow
        {
            get { return mDriftedLow; }
            private set
            {
                mDriftedLow = value;
                UpdateProperty("DriftedLow");
            }
        }

        public bool DriftedHigh
        {
            get { return mDriftedHigh; }
            private set
            {
                mDriftedHigh = value;
                UpdateProperty("DriftedHigh");
            }
        }

        public bool PeggingError
        {
            get { return mPeggingError; }
            private set
            {
                mPeggingError = value;
                UpdateProperty("PeggingError");
            }
        }

        public bool DataValiditySuspect
        {
            get { return mDataValiditySuspect; }
            private set
            {
                mDataValiditySuspect = value;
                UpdateProperty("DataValiditySuspect");
            }
        }

        public bool SensorNonResponsive
        {
            get { return mSensorNonResponsive; }
            private set
            {
                mSensorNonResponsive = value;
                UpdateProperty("SensorNonResponsive");
            }
        }

        #endregion

        /// <summary>
        /// A new instance is equivalent to having received a status byte of zero, with no fault
        /// flagged.
        /// </summary>
        public RTCDCCylinderPressureSensorStatus()
        {
            mOpenCircuit = false;
            mShortCircuit = false;
            mNoise = false;
            mDriftedLow = false;
            mDriftedHigh = false;
            mPeggingError = false;
            mDataValiditySuspect = false;
            mSensorNonResponsive = false;
        }

        #region Public Functions

        /// <summary>
        /// Every flag is reassigned, so a bit that is clear in the new byte clears its flag, and
        /// each call raises eight PropertyChanged events whatever changed. Example: 0x05 sets
        /// OpenCircuit (0x01) and Noise (0x04) and clears the other six.
        /// </summary>
        public void Update(byte value)
        {
            OpenCircuit = (value & SENSOR_OPEN_CIRCUIT_STATUS_BYTE_VALUE) != 0x00;
            ShortCircuit = (value & SENSOR_SHORT_CIRCUIT_STATUS_BYTE_VALUE) != 0x00;
            Noise = (value & SENSOR_NOISE_STATUS_BYTE_VALUE) != 0x00;
            DriftedLow = (value & SENSOR_DRIFTED_LOW_STATUS_BYTE_VALUE) != 0x00;
            DriftedHigh = (value & SENSOR_DRIFTED_HIGH_STATUS_BYTE_VALUE) != 0x00;
            PeggingError = (value & SENSOR_PEGGING_ERROR_STATUS_BYTE_VALUE) != 0x00;
            DataValiditySuspect = (value & SENSOR_DATA_VALIDITY_SUSPECT_STATUS_BYTE_VALUE) != 0x00;
            SensorNonResponsive = (value & SENSOR_NON_RESPONSIVE_STATUS_BYTE_VALUE) != 0x00;
        }

        /// <summary>
        /// Inverse of Update. Example: with OpenCircuit and DriftedHigh true, the result is 0x01 |
        /// 0x10 = 0x11.
        /// </summary>
        public byte GetBitPackedValue()
        {
            // The bits are gathered in val; the largest value it can reach is 0xFF, so the cast to
            // byte on return loses nothing.
            int val = 0;

            if (OpenCircuit) val |= SENSOR_OPEN_CIRCUIT_STATUS_BYTE_VALUE;
            if (ShortCircuit) val |= SENSOR_SHORT_CIRCUIT_STATUS_BYTE_VALUE;
            if (Noise) val |= SENSOR_NOISE_STATUS_BYTE_VALUE;
            if (DriftedLow) val |= SENSOR_DRIFTED_LOW_STATUS_BYTE_VALUE;
            if (DriftedHigh) val |= SENSOR_DRIFTED_HIGH_STATUS_BYTE_VALUE;
            if (PeggingError) val |= SENSOR_PEGGING_ERROR_STATUS_BYTE_VALUE;
            if (DataValiditySuspect) val |= SENSOR_DATA_VALIDITY_SUSPECT_STATUS_BYTE_VALUE;
            if (SensorNonResponsive) val |= SENSOR_NON_RESPONSIVE_STATUS_BYTE_VALUE;

            return (byte)val;
        }       

        #endregion

        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Functions

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match the
        /// property's name exactly for listeners that look properties up by name to react.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
