using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using BelvoRo.Core.Views;
using PressureWaveform = BelvoRo.Core.Models.PressureWaveform;
using PressureWaveformScaling = BelvoRo.Core.Models.PressureWaveformScaling;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Contains view model logic for visualization of pressure waveform data as a table.
    /// </summary>
    public sealed class PressureWaveformTableViewModel : INotifyPropertyChanged
    {

        #region Public Data

        /// <summary>
        /// The pressure waveform to visualize.
        /// </summary>
        public PressureWaveform Waveform
        {
            get { return mWaveform; }
        }

        /// <summary>
        /// Gets rows.
        /// </summary>
        public IEnumerable<PressureWaveformTableRow> Rows
        {
            get { return mRows; }
        }

        /// <summary>
        /// Gets/sets if filter is enabled.
        /// </summary>
        public bool EnableFilter
        {
            get { return mEnableFilter; }
            set
            {
                mEnableFilter = value;
                // The filter is installed or removed before the change is announced.
                UpdateFilter();
                UpdateProperty("EnableFilter");
            }
        }

        /// <summary>
        /// Gets/sets filter start angle.
        /// </summary>
        public double FilterStartAngle
        {
            get { return mFilterAngles[0]; }
            set
            {
                mFilterAngles[0] = value;
                // The angle is always stored, but the view is re-filtered only while the filter is
                // on. Otherwise the value waits until the filter is enabled.
                if (EnableFilter) UpdateFilter();
                UpdateProperty("FilterStartAngle");
            }
        }

        /// <summary>
        /// Gets/sets filter stop angle.
        /// </summary>
        public double FilterStopAngle
        {
            get { return mFilterAngles[1]; }
            set
            {
                mFilterAngles[1] = value;
                // Same rule as the start angle.
                if (EnableFilter) UpdateFilter();
                UpdateProperty("FilterStopAngle");
            }
        }

        /// <summary>
        /// Gets/set table edit mode.
        /// </summary>
        public PressureWaveformTableEditMode TableEditMode
        {
            get { return mTableEditMode; }
            set
            {
                mTableEditMode = value;
                UpdateProperty("TableEditMode");
            }
        }

        /// <summary>
        /// Gets if the table can be edited.
        /// </summary>
        public bool CanEdit
        {
            // No notification is raised, so read-only state is read once per binding.
            get { return !mWaveform.IsReadOnly; }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The pressure waveform.
        /// </summary>
        private PressureWaveform mWaveform;

        /// <summary>
        /// The scaling.
        /// </summary>
        private PressureWaveformScaling mScaling;

        /// <summary>
        /// Collection of rows.
        /// </summary>
        private ObservableCollection<PressureWaveformTableRow> mRows;

        /// <summary>
        /// Collection view of rows.
        /// </summary>
        private ICollectionView mRowsCollectionView;

        /// <summary>
        /// Filter angles.
        /// </summary>
        private double[] mFilterAngles;

        /// <summary>
        /// Indicates whether or not filter is enabled.
        /// </summary>
        private bool mEnableFilter;

        /// <summary>
        /// Table edit mode.
        /// </summary>
        private PressureWaveformTableEditMode mTableEditMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PressureWaveformTableViewModel(PressureWaveform waveform, PressureWaveformScaling scaling)
        {
            // Save model.
            mWaveform = waveform;
            mScaling = scaling;

            // Subscribe to waveform events.
            mWaveform.WaveformChanged += OnWaveformChanged;

            // Initialize table.
            mRows = new ObservableCollection<PressureWaveformTableRow>();
            // GetDefaultView returns the one view WPF shares for this collection, so the filter
            // set here applies to every default binding of Rows.
            mRowsCollectionView = CollectionViewSource.GetDefaultView(mRows);
            // Index 0 is the start angle and index 1 the stop angle.
            mFilterAngles = new double[] { -60, 60 };
            // The field is set directly, so no filter is installed during construction.
            mEnableFilter = false;
            TableEditMode = PressureWaveformTableEditMode.Pressure;
            ResetRows();
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Invokes when waveform changes.
        /// </summary>
        private void OnWaveformChanged(object sender, EventArgs e)
        {
            // Rows are rebuilt in full on any waveform change, so no row keeps an index past the
            // new end.
            ResetRows();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Resets rows.
        /// </summary>
        private void ResetRows()
        {
            // Each Clear and Add raises its own collection change. N samples cost N+1
            // notifications.
            mRows.Clear();
            for (int i = 0; i < mWaveform.Count; ++i)
                mRows.Add(new PressureWaveformTableRow(mWaveform, mScaling, i));
        }

        /// <summary>
        /// Updates filter.
        /// </summary>
        private void UpdateFilter()
        {
            // A fresh delegate is assigned each time because assigning Filter is what makes the
            // view re-evaluate rows. The delegate reads the angle array at evaluation time.
            if (EnableFilter) mRowsCollectionView.Filter =
                delegate(object x)
                {
                    var row = (PressureWaveformTableRow)x;
                    // Both ends are inclusive; -60..60 keeps rows at exactly -60 and 60. A start
                    // above the stop hides every row.
                    return row.CrankAngle >= mFilterAngles[0] && row.CrankAngle <= mFilterAngles[1];
                };
            else mRowsCollectionView.Filter = null;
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

    /// <summary>
    /// View model for a row.
    /// </summary>
    public class PressureWaveformTableRow : INotifyPropertyChanged
    {

        #region Public Data

        /// <summary>
        /// The waveform.
        /// </summary>
        public PressureWaveform Waveform
        {
            get { return mWaveform; }
        }

        /// <summary>
        /// Gets the row index.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
        }

        /// <summary>
        /// Gets crank angle.
        /// </summary>
        public double CrankAngle
        {
            // An index past the end of the data reads as 0, not as an exception.
            get { return mWaveform.CrankAngle.ElementAtOrDefault(mIndex); }
        }

        /// <summary>
        /// Gets/sets ADC value.
        /// </summary>
        public ushort ADC
        {
            get { return mWaveform.ADC.ElementAtOrDefault(mIndex); }
            set
            {
                // The scaling converts the new value into the other units, so all three columns
                // can change.
                mWaveform.UpdateADC(Index, value, mScaling);
                UpdateProperties();
            }
        }

        /// <summary>
        /// Gets/Sets Electrical (scaled pressure) value.
        /// </summary>
        public double Electrical
        {
            get { return mWaveform.Electrical.ElementAtOrDefault(mIndex); }
            set
            {
                mWaveform.UpdateElectrical(Index, value, mScaling);
                UpdateProperties();
            }
        }

        /// <summary>
        /// Gets/sets Bar (scaled pressure) value.
        /// </summary>
        public double Bar
        {
            get { return mWaveform.Bar.ElementAtOrDefault(mIndex); }
            set
            {
                mWaveform.UpdateBar(Index, value, mScaling);
                UpdateProperties();
            }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The model.
        /// </summary>
        private PressureWaveform mWaveform;

        /// <summary>
        /// The scaling.
        /// </summary>
        private PressureWaveformScaling mScaling;

        /// <summary>
        /// Current index.
        /// </summary>
        private int mIndex;

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates interdependent properties.
        /// </summary>
        private void UpdateProperties()
        {
            // One edit recomputes the other two units, so all three are raised together.
            UpdateProperty("ADC");
            UpdateProperty("Electrical");
            UpdateProperty("Bar");
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        internal PressureWaveformTableRow(PressureWaveform waveform, PressureWaveformScaling scaling, int index)
        {
            // The index is fixed for the row's lifetime; the table rebuilds its rows when the
            // waveform changes.
            mWaveform = waveform;
            mScaling = scaling;
            mIndex = index;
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
