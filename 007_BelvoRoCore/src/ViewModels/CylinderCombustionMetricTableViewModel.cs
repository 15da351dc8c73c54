/*
 * Shows combustion metrics as a table with one row per CylinderCombustionMetric value and 20
 * cylinder columns. Each column has its own visibility and its own pressure-sensor status.
 * Incoming statistics and resets for a cylinder go to every row, and each row tracks which
 * cylinders it has updated. When auto-hide is on, a column is collapsed unless at least one row
 * has updated that cylinder since its last reset. The lists are changed in place, so each change
 * raises PropertyChanged by name so that bound views re-read them. Only the auto-hide flag is
 * saved to and restored from user settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelvoRo.Core.Models;
using MotoSim.Common.Settings;
using BelvoRo.Core.Interfaces;
using System.Windows;

namespace BelvoRo.Core.ViewModels
{
    public sealed class CylinderCombustionMetricTableViewModel : INotifyPropertyChanged, ISupportsUserSettings
    {
        /// <summary>
        /// Holds one row per enum value, built once in the constructor, so adding an enum member
        /// adds a row.
        /// </summary>
        private List<CylinderCombustionMetricTableRow> mRows;
        /// <summary>
        /// Index i is the column for cylinder i + 1. The list always has 20 entries.
        /// </summary>
        private List<Visibility> mColumnVisibilities;
        private bool mAutoHideNotAvailableCylinders;
        private List<PressureSensorTableViewStatus> mSensorStatuses;

        public IEnumerable<CylinderCombustionMetricTableRow> Rows
        {
            get
            {
                return mRows;
            }
        }

        public IEnumerable<Visibility> ColumnVisibilities
        {
            get
            {
                return mColumnVisibilities;
            }
        }

        public IEnumerable<PressureSensorTableViewStatus> SensorStatuses
        {
            get
            {
                return mSensorStatuses;
            }
        }

        public bool AutoHideNotAvailableCylinders
        {
            get
            {
                return mAutoHideNotAvailableCylinders;
            }
            set
            {
                mAutoHideNotAvailableCylinders = value;
                // Turning auto-hide off forces every column visible. Turning it on recomputes each
                // column from row history. The setter does not compare with the old value, so each
                // assignment notifies again.
                if(!mAutoHideNotAvailableCylinders)
                {
                    for (int i = 0; i < mColumnVisibilities.Count; ++i)
                        mColumnVisibilities[i] = Visibility.Visible;
                    UpdateProperty("ColumnVisibilities");
                }
                else
                    UpdateColumnVisibilities();
                UpdateProperty("AutoHideNotAvailableCylinders");
            }
        }

        public CylinderCombustionMetricTableViewModel()
        {
            mRows = new List<CylinderCombustionMetricTableRow>();
            foreach (CylinderCombustionMetric enumValue in Enum.GetValues(typeof(CylinderCombustionMetric)))
                mRows.Add(new CylinderCombustionMetricTableRow(enumValue));
            mColumnVisibilities = new List<Visibility>();
            mSensorStatuses = new List<PressureSensorTableViewStatus>();
            // Creates 20 slots, one for each cylinder 1 to 20. The 1 to 20 range checks in the
            // public methods must match this count, or cylinder - 1 indexing goes out of range.
            for (int i = 1; i <= 20; ++i)
            {
                mColumnVisibilities.Add(Visibility.Visible);
                mSensorStatuses.Add(PressureSensorTableViewStatus.Valid);
            }
            mAutoHideNotAvailableCylinders = false;
        }

        private void UpdateColumnVisibilities()
        {
            for (int i = 0; i < mColumnVisibilities.Count; ++i)
                mColumnVisibilities[i] = mRows.Any(x => x.HasUpdatedSinceLastReset(i + 1)) ? Visibility.Visible : Visibility.Collapsed;
            UpdateProperty("ColumnVisibilities");
        }

        private void UpdateColumnVisibility(int cylinder)
        {
            // Recomputes just the one column that an update touched, rather than all 20.
            mColumnVisibilities[cylinder - 1] = mRows.Any(x => x.HasUpdatedSinceLastReset(cylinder)) ? Visibility.Visible : Visibility.Collapsed;
            UpdateProperty("ColumnVisibilities");
        }

        private void UpdateSensorStatus(int cylinder, PressureSensorTableViewStatus status)
        {
            // Raises a notification only on a real change, so repeated identical sensor reports do
            // not refresh the view.
            if (mSensorStatuses[cylinder - 1] != status)
            {
                mSensorStatuses[cylinder - 1] = status;
                UpdateProperty("SensorStatuses");
            }
        }

        public void UpdateCylinderMetrics(CylinderCombustionMetricStatistics statistics)
        {
            if(statistics == null)
                return;

            // Statistics for a cylinder outside 1 to 20 are silently ignored.
            if(statistics.Cylinder > 0 && statistics.Cylinder <= 20)
            {
                foreach (var row in mRows)
                    row.Update(statistics.Cylinder, statistics);
                // With auto-hide off, visibility is left alone, since every column is already
                // visible.
                if(AutoHideNotAvailableCylinders)
                    UpdateColumnVisibility(statistics.Cylinder);
            }
        }

        public void ResetCylinderMetrics(int cylinder)
        {
            if(cylinder > 0 && cylinder <= 20)
            {
                foreach (var row in mRows)
                    row.Reset(cylinder);
                // A reset can leave a column with no updated rows, so the full pass may collapse
                // it.
                if(AutoHideNotAvailableCylinders)
                    UpdateColumnVisibilities();
            }
        }

        public void UpdateCylinderPressureSensorStatus(int cylinder, RTCDCCylinderPressureSensorStatus sensorStatus)
        {
            if(cylinder > 0 && cylinder <= 20)
            {
                // Error flags are checked first. A sensor reporting both ShortCircuit and Noise
                // ends up as Error, not Warning.
                if (sensorStatus.OpenCircuit || sensorStatus.ShortCircuit)
                    UpdateSensorStatus(cylinder, PressureSensorTableViewStatus.Error);
                else if (sensorStatus.Noise || sensorStatus.DriftedHigh || sensorStatus.DriftedLow)
                    UpdateSensorStatus(cylinder, PressureSensorTableViewStatus.Warning);
                else
                    UpdateSensorStatus(cylinder, PressureSensorTableViewStatus.Valid);
            }
        }

        public void ResetPressureSensorStatus(int cylinder)
        {
            if(cylinder > 0 && cylinder <= 20)
                UpdateSensorStatus(cylinder, PressureSensorTableViewStatus.Valid);
        }

        /// <summary>
        /// While auto-hide is on, each ResetCylinderMetrics call recomputes all 20 columns, so a
        /// clear makes 20 full passes.
        /// </summary>
        public void Clear()
        {
            for(int i=1;i<=20;++i)
            {
                ResetPressureSensorStatus(i);
                ResetCylinderMetrics(i);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            // Copies the handler to a local so that an unsubscribe between the null check and the
            // call cannot leave a null delegate.
            var handler = PropertyChanged;
            if(handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public UserSettings GetSettings(string name)
        {
            UserSettings settings = new UserSettings();
            settings.Name = name;
            settings.Write<bool>("AutoHideNotAvailableCylinders", this.AutoHideNotAvailableCylinders);
            return settings;
        }

        public void RestoreFromSettings(UserSettings settings)
        {
            // If the key is missing, the current value is kept. Restoring goes through the
            // property setter, so column visibility is recomputed or reset at once.
            if (settings.Exists("AutoHideNotAvailableCylinders"))
                AutoHideNotAvailableCylinders = settings.ReadBoolean("AutoHideNotAvailableCylinders");
        }

    }
}
