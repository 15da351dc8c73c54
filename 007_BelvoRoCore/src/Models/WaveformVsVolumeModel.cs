/*
 * Pairs a volume vector, in dm3 unless another unit is passed, with one named waveform vector of
 * the same length, for plotting a waveform against volume.
 */
namespace BelvoRo.Core.Models {
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public sealed class WaveformVsVolumeModel : INotifyPropertyChanged {
        DataVectorModel mVolume;
        DataVectorModel mWaveform;

        public DataVectorModel Volume { get { return mVolume; } }
        public DataVectorModel Waveform { get { return mWaveform; } }

        public WaveformVsVolumeModel(int length, string waveformName = "Waveform", string units = "bar", string volUnits = "dm3") {
            mVolume = new DataVectorModel("Volume", length) { Units = volUnits };
            mWaveform = new DataVectorModel(waveformName, length) { Units = units };

            mVolume.PropertyChanged += OnDataVectorPropertyChanged;
            mWaveform.PropertyChanged += OnDataVectorPropertyChanged;
        }

        /// <summary>
        /// Whichever vector changed and whatever its property, both Volume and Waveform are
        /// reported as changed so the pair is redrawn together.
        /// </summary>
        void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateProperty("Volume");
            UpdateProperty("Waveform");
        }

        /// <summary>
        /// Empties both vectors in place; the instances and their subscriptions are kept.
        /// </summary>
        public void Clear() {
            mVolume.Clear();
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
