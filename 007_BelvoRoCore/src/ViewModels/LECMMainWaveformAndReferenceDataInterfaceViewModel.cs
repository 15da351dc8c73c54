/*
 * Exposes a main waveform, a reference waveform, a crank angle vector and related status values
 * from the data interface model for binding. The waveform, number and status properties convert
 * the model's data items on each read. The crank angle vector is instead cached in a field and
 * refreshed only by the finalizer delegate registered with the base class. When the base class
 * raises its status-changed event, every derived property is announced through UpdateProperty so
 * bound views re-read it. Invalid data items fall back to empty arrays, zero or Unknown rather
 * than throwing.
 */
namespace BelvoRo.Core.ViewModels
{
    using System;

    using BelvoRo.Core.Models;

    public sealed class LECMMainWaveformAndReferenceDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMMainWaveformAndReferenceDataInterface mDataInterface;

        /// <summary>
        /// Cached crank angle vector. It starts empty and is replaced only by
        /// UpdateCrankAngleVector, so it can lag the model until the finalizer runs.
        /// </summary>
        private double[] mCrankAngle; 

        public override string Name
        {
            get { return "Main Waveform + Reference Data Interface"; }
        }

        public LECMMainWaveformAndReferenceDataInterface Model
        {
            get
            {
                return mDataInterface;
            }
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

        public double[] Waveform
        {
            get
            {
                // Converts the data item on every get instead of caching it the way CrankAngle is
                // cached.
                if (mDataInterface.Waveform.IsDataValid)
                {
                    return (double[])mDataInterface.Waveform.Value.ToType(typeof(double[]), null);
                }
                else
                {
                    return new double[0];
                }
            }
        }

        public double[] ReferenceWaveform
        {
            get
            {
                if (mDataInterface.ReferenceWaveform.IsDataValid)
                {
                    return (double[])mDataInterface.ReferenceWaveform.Value.ToType(typeof(double[]), null);
                }
                else
                {
                    return new double[0];
                }
            }
        }

        public bool IsNewDataAvailable
        {
            get
            {
                return mDataInterface.State.Value.ToBoolean(null);
            }
        }

        public uint WaveformNumber
        {
            get
            {
                if (mDataInterface.WaveformNumber.IsDataValid)
                {
                    return mDataInterface.WaveformNumber.Value.ToUInt32(null);
                }
                else
                {
                    return 0;
                }
            }
        }

        public WaveformSensorStatus WaveformSensorStatus
        {
            get
            {
                if (mDataInterface.WaveformSensorStatus.IsDataValid)
                {
                    // The status byte is cast straight to the enum, so a byte with no matching
                    // member gives an unnamed enum value; Unknown is returned only when the item
                    // is invalid.
                    return (WaveformSensorStatus)mDataInterface.WaveformSensorStatus.Value.ToByte(null);
                }
                else
                {
                    return WaveformSensorStatus.Unknown;
                }
            }
        }

        public WaveformSensorStatus ReferenceSensorStatus
        {
            get
            {
                if (mDataInterface.ReferenceSensorStatus.IsDataValid)
                {
                    return (WaveformSensorStatus)mDataInterface.ReferenceSensorStatus.Value.ToByte(null);
                }
                else
                {
                    return WaveformSensorStatus.Unknown;
                }
            }
        }

        public LECMMainWaveformAndReferenceDataInterfaceViewModel(LECMMainWaveformAndReferenceDataInterface model)
            : base(model)
        {
            this.Model = model;
            this.DataInterfaceStatusChanged += OnDataInterfaceStatusChanged;
            // Starts empty so CrankAngle is not null before the finalizer has run.
            mCrankAngle = new double[0];

            // Assign data interface finalizer.
            this.DataInterfaceFinalizer = new FinalizeDataInterfaceDelegate(FinalizeDataInterface);
        }

        /// <summary>
        /// Refreshing the crank angle cache is the finalizer's only step, and its result and error
        /// text come straight from UpdateCrankAngleVector.
        /// </summary>
        private bool FinalizeDataInterface(out string error)
        {
            if(!UpdateCrankAngleVector(out error))
            {
                return false;
            }

            return true;
        }

        private bool UpdateCrankAngleVector(out string error)
        {
            if (Model.CrankAngle.IsDataValid)
            {
                mCrankAngle = (double[])Model.CrankAngle.Value.ToType(typeof(double[]), null);
                error = null;
                return true;
            }
            else
            {
                // Reset to empty on invalid data rather than left at its old contents, so
                // CrankAngle never keeps a previous vector after a failed refresh.
                mCrankAngle = new double[0];
                error = "Invalid crank angle vector data.";
                return false;
            }
        }

        /// <summary>
        /// CrankAngle's cached value depends on the finalizer having run. Model is not in this list
        /// and is announced only by its own setter.
        /// </summary>
        private void OnDataInterfaceStatusChanged(object sender, EventArgs e)
        {
            UpdateProperty("CrankAngle");
            UpdateProperty("Waveform");
            UpdateProperty("ReferenceWaveform");
            UpdateProperty("IsNewDataAvailable");
            UpdateProperty("WaveformNumber");
            UpdateProperty("WaveformSensorStatus");
            UpdateProperty("ReferenceSensorStatus");
        }
    }
}
