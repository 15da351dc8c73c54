/*
 * Pairs a crank-angle vector in degrees with one named waveform vector of the same length and
 * given unit, for a single waveform plotted against crank angle.
 */
namespace BelvoRo.Core.Models {
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public sealed class WaveformVsCrankAngleModel : INotifyPropertyChanged {
        DataVectorModel mCrankAngle;
        DataVectorModel mWaveform;

        public DataVectorModel CrankAngle { get { return mCrankAngle; } }
        public DataVectorModel Waveform { get { return mWaveform; } }

        public WaveformVsCrankAngleModel(int length, string waveformName = "Waveform", string units = "bar") {
            mCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mWaveform = new DataVectorModel(waveformName, length) { Units = units };

            mCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mWaveform.PropertyChanged += OnDataVectorPropertyChanged;
        }

        /// <summary>
        /// Any change on either vector, whatever its property, is re-raised for both CrankAngle and
        /// Waveform, so bound views redraw the pair together.
        /// </summary>
        void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateProperty("CrankAngle");
            UpdateProperty("Waveform");
        }

        /// <summary>
        /// Keeps the vector instances, so the subscriptions made in the constructor remain.
        /// </summary>
        public void Clear() {
            mCrankAngle.Clear();
            mWaveform.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
