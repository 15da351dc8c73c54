/*
 * Groups three vectors of one length: crank angle in degrees, plus a named waveform and a named
 * reference that share one unit, for plotting against crank angle. Any property change on any of
 * the three vectors is re-raised as notifications for all three properties, so a listener
 * refreshes the whole set at once.
 */
namespace BelvoRo.Core.Models {
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public sealed class WaveformAndReferenceVsCrankAngleModel : INotifyPropertyChanged {
        DataVectorModel mCrankAngle;
        DataVectorModel mWaveform;
        DataVectorModel mReference;

        public DataVectorModel CrankAngle { get { return mCrankAngle; } }
        public DataVectorModel Waveform { get { return mWaveform; } }
        public DataVectorModel Reference { get { return mReference; } }

        public WaveformAndReferenceVsCrankAngleModel(int length, string waveformName = "Waveform", string referenceName = "Reference", string units = "bar") {
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mWaveform = new DataVectorModel(waveformName, length) { Units = units };
            mReference = new DataVectorModel(referenceName, length) { Units = units };

            mCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mWaveform.PropertyChanged += OnDataVectorPropertyChanged;
            mReference.PropertyChanged += OnDataVectorPropertyChanged;
        }

        /// <summary>
        /// Ignores the sender and the property name, so a single vector update produces three
        /// PropertyChanged events from this model.
        /// </summary>
        void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateProperty("CrankAngle");
            UpdateProperty("Waveform");
            UpdateProperty("Reference");
        }

        /// <summary>
        /// Empties the vectors but keeps the same instances, so the subscriptions made in the
        /// constructor stay attached.
        /// </summary>
        public void Clear() {
            mCrankAngle.Clear();
            mWaveform.Clear();
            mReference.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
