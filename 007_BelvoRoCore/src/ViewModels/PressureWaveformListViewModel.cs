using System;
using System.ComponentModel;
using System.Windows;
using MotoSim.Common.Commands;
using MotoSim.Common.Settings;
using PressureWaveform = BelvoRo.Core.Models.PressureWaveform;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Contains view model logic for visualization of pressure waveform in lists.
    /// </summary>
    public sealed class PressureWaveformListViewModel : INotifyPropertyChanged
    {

        #region Public Data

        /// <summary>
        /// The pressure waveform.
        /// </summary>
        public PressureWaveform Waveform
        {
            get { return mWaveform; }
        }

        /// <summary>
        /// Gets/sets name.
        /// </summary>
        public string Name
        {
            get { return mWaveform.Name; }
            // No notification is raised here; it comes back through the waveform's NameChanged
            // event.
            set { mWaveform.Name = value; }
        }

        /// <summary>
        /// Gets if waveform is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return mWaveform.IsReadOnly; }
        }

        /// <summary>
        /// Gets the waveform count.
        /// </summary>
        public int Count
        {
            get { return mWaveform.Count; }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The pressure waveform.
        /// </summary>
        private PressureWaveform mWaveform;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PressureWaveformListViewModel(PressureWaveform waveform)
        {
            mWaveform = waveform;
            mWaveform.NameChanged += OnWaveformNameChanged;
            // Only WaveformChanged is subscribed, so Count is refreshed from that event alone.
            mWaveform.WaveformChanged += OnWaveformChanged;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Invokes when waveform name changes.
        /// </summary>
        private void OnWaveformNameChanged(object sender, EventArgs e)
        {
            UpdateProperty("Name");
        }

        /// <summary>
        /// Invokes when waveform changes.
        /// </summary>
        private void OnWaveformChanged(object sender, EventArgs e)
        {
            UpdateProperty("Count");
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
