/*
 * Exposes a main waveform model to views. The crank angle vector is cached once, by the finalizer
 * hook installed in the constructor. Waveform, WaveformNumber, SensorStatus and IsNewDataAvailable
 * are converted from the model on every read. The status-change handler re-announces all five
 * properties so bound views pick up new samples.
 */
using System;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMMainWaveformDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMMainWaveformDataInterface mDataInterface;
        /// <summary>
        /// Starts as an empty array in the constructor and is replaced only when
        /// FinalizeDataInterface runs, so CrankAngle never returns null.
        /// </summary>
        private double[] mCrankAngle;

        public override string Name
        {
            get { return "Main Waveform Data Interface"; }
        }

        public LECMMainWaveformDataInterface Model
        {
            get { return mDataInterface; }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        public double[] CrankAngle
        {
            get { return mCrankAngle; }
        }

        /// <summary>
        /// A new array is converted on every read. An invalid waveform yields an empty array rather
        /// than null.
        /// </summary>
        public double[] Waveform
        {
            get
            {
                if (mDataInterface.Waveform.IsDataValid)
                {
                    return (double[]) mDataInterface.Waveform.Value.ToType(typeof (double[]), null);
                }
                return new double[] { };
            }
        }

        public bool IsNewDataAvailable
        {
            // State is read without an IsDataValid check, unlike the neighbouring getters.
            get { return mDataInterface.State.Value.ToBoolean(null); }
        }

        public uint WaveformNumber
        {
            get
            {
                if (mDataInterface.WaveformNumber.IsDataValid)
                {
                    return mDataInterface.WaveformNumber.Value.ToUInt32(null);
                }
                return 0;
            }
        }

        public WaveformSensorStatus SensorStatus
        {
            get
            {
                if (mDataInterface.SensorStatus.IsDataValid)
                {
                    // The raw byte is cast straight to the enum, so a byte with no named member
                    // passes through as an unnamed enum value.
                    return (WaveformSensorStatus) mDataInterface.SensorStatus.Value.ToByte(null);
                }
                return WaveformSensorStatus.Unknown;
            }
        }

        public LECMMainWaveformDataInterfaceViewModel(LECMMainWaveformDataInterface model) : base(model)
        {
            Model = model;
            DataInterfaceStatusChanged += OnDataInterfaceStatusChanged;

            // The empty array is set before the finalizer is installed, so CrankAngle has a value
            // even if finalization never happens.
            mCrankAngle = new double[] {};
            DataInterfaceFinalizer = FinalizeDataInterface;
        }

        private bool FinalizeDataInterface(out string error)
        {
            return UpdateCrankAngleVector(out error);
        }

        /// <summary>
        /// On success the converted array replaces the cache and the error is null. On invalid data
        /// the cache is reset to empty and false is returned with a message.
        /// </summary>
        private bool UpdateCrankAngleVector(out string error)
        {
            if (Model.CrankAngle.IsDataValid)
            {
                mCrankAngle = (double[]) Model.CrankAngle.Value.ToType(typeof (double[]), null);
                error = null;
                return true;
            }
            mCrankAngle = new double[] {};
            error = "Invalid crank angle vector data.";
            return false;
        }

        private void OnDataInterfaceStatusChanged(object sender, EventArgs e)
        {
            // CrankAngle is re-announced here even though only the finalizer changes it; views
            // re-read whatever is currently cached.
            UpdateProperty("CrankAngle");
            UpdateProperty("Waveform");
            UpdateProperty("IsNewDataAvailable");
            UpdateProperty("WaveformNumber");
            UpdateProperty("SensorStatus");
        }
    }
}
