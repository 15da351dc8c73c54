using System.ComponentModel;
using System.Windows;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using PressureWaveformScaling = BelvoRo.Core.Models.PressureWaveformScaling;
using PressureWaveformSensorType = BelvoRo.Core.Models.PressureWaveformSensorType;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Contains view model logic for visualization of pressure waveform scaling in the main ribbon.
    /// </summary>
    public sealed class PressureWaveformScalingRibbonViewModel : INotifyPropertyChanged
    {

        #region Public Data

        /// <summary>
        /// Gets the scaling model.
        /// </summary>
        public PressureWaveformScaling Scaling
        {
            get { return mScaling; }
        }

        /// <summary>
        /// Gets or sets the sensor type.
        /// </summary>
        public PressureWaveformSensorType SensorType
        {
            get { return mScaling.SensorType; }
            set
            {
                mScaling.SensorType = value;
                UpdateProperty("SensorType");
                // The gain label embeds the sensor type, so it is raised together with it.
                UpdateProperty("SensorGainLabel");
            }
        }

        /// <summary>
        /// Gets or sets the sensor offset.
        /// </summary>
        public double SensorOffset
        {
            get { return mScaling.BarOffset; }
            set
            {
                // Only the model's offset is set here; any rescaling of waveform values is left to
                // the model.
                mScaling.BarOffset = value;
                UpdateProperty("SensorOffset");
            }
        }

        /// <summary>
        /// Gets or sets the sensor gain.
        /// </summary>
        public double SensorGain
        {
            get { return mScaling.BarPerElectricalGain; }
            set
            {
                // Only the model's gain is set here; any rescaling of waveform values is left to
                // the model.
                mScaling.BarPerElectricalGain = value;
                UpdateProperty("SensorGain");
            }
        }

        /// <summary>
        /// Gets the sensor gain label.
        /// </summary>
        public string SensorGainLabel
        {
            get
            {
                // Uses the enum name as text; for example, a type named V gives "Gain [bar/V]".
                return string.Format("Gain [bar/{0}]", SensorType);
            }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The scaling model.
        /// </summary>
        private PressureWaveformScaling mScaling;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PressureWaveformScalingRibbonViewModel(PressureWaveformScaling scaling)
        {
            mScaling = scaling;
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
