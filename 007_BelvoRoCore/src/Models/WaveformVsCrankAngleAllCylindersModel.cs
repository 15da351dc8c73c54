/*
 * Holds 20 fixed crank-angle and waveform vector pairs, one per cylinder labelled from 1, all of
 * the given length. Any change on any of the 40 vectors is re-raised as notifications for both
 * array properties. IndexOf maps a vector back to its cylinder slot.
 */
namespace BelvoRo.Core.Models {
    using System.ComponentModel;

    public sealed class WaveformVsCrankAngleAllCylindersModel : INotifyPropertyChanged {
        readonly DataVectorModel[] mCrankAngles;
        readonly DataVectorModel[] mWaveforms;

        public DataVectorModel[] CrankAngles { get { return mCrankAngles; } }
        public DataVectorModel[] Waveforms { get { return mWaveforms; } }

        public WaveformVsCrankAngleAllCylindersModel(int length, string units = "bar") {
            // The count 20 is written here and in each loop below; changing it means changing all
            // of them.
            mCrankAngles = new DataVectorModel[20];
            mWaveforms = new DataVectorModel[20];
            for (int i = 0; i < 20; ++i) {
                mCrankAngles[i] = new DataVectorModel("Crank Angle", length) { Units = "°" };
                mWaveforms[i] = new DataVectorModel(string.Format("Cylinder #{0}", (i+1)), length) { Units = units };
                mCrankAngles[i].PropertyChanged += OnDataVectorPropertyChanged;
                mWaveforms[i].PropertyChanged += OnDataVectorPropertyChanged;
            }
        }

        void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e) {
            UpdateProperty("CrankAngles");
            UpdateProperty("Waveforms");
        }

        /// <summary>
        /// Compares by reference against both arrays, so the crank-angle vector of cylinder 3 gives
        /// index 2. Null or an unknown vector returns false with index 0, so callers must check the
        /// result before using index.
        /// </summary>
        internal bool IndexOf(DataVectorModel model, out int index) {
            if (model != null) {
                for (int i = 0; i < 20; ++i) {
                    if (mCrankAngles[i] == model || mWaveforms[i] == model) {
                        index = i;
                        return true;
                    }
                }
            }
            index = 0;
            return false;
        }

        public void Clear() {
            for (int i = 0; i < 20; ++i) {
                mCrankAngles[i].Clear();
                mWaveforms[i].Clear();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
