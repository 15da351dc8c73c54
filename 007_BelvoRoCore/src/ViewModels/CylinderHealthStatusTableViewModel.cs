/*
 * Holds eight fixed table rows, one for each pressure-sensor fault flag, and each row has a cell
 * for each of 20 cylinders. UpdateSensorStatus copies one cylinder's flags into the rows by fixed
 * row index. A null status, ResetSensorStatus or Clear puts that cylinder's cells back to null,
 * which means no status. Cylinder numbers outside 1 to 20 are ignored, and each row raises change
 * notifications only for cells whose value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// The view model for the cylinder health status table control
    /// </summary>
    public sealed class CylinderHealthStatusTableViewModel : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Rows are created once in the constructor. Their order is the index contract used by
        /// UpdateSensorStatus.
        /// </summary>
        private List<CylinderHealthStatusTableRow> mRows;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the rows for the WPF table
        /// </summary>
        public IEnumerable<CylinderHealthStatusTableRow> Rows
        {
            get => mRows;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CylinderHealthStatusTableViewModel" /> class.
        /// </summary>
        public CylinderHealthStatusTableViewModel()
        {
            mRows = new List<CylinderHealthStatusTableRow>();

            // The row order here must match mRows[0] to mRows[7] in UpdateSensorStatus. Reordering
            // these lines without changing both places would put flags in the wrong rows.
            mRows.Add(new CylinderHealthStatusTableRow("Sensor Open Circuit"));
            mRows.Add(new CylinderHealthStatusTableRow("Sensor Short Circuit"));
            mRows.Add(new CylinderHealthStatusTableRow("Sensor Noise"));
            mRows.Add(new CylinderHealthStatusTableRow("Sensor Drifted Low"));
            mRows.Add(new CylinderHealthStatusTableRow("Sensor Drifted High"));
            mRows.Add(new CylinderHealthStatusTableRow("Pegging Error"));
            mRows.Add(new CylinderHealthStatusTableRow("Data Validity Suspect"));
            mRows.Add(new CylinderHealthStatusTableRow("Sensor NonResponsive"));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the cylinder cylinder sensor status
        /// </summary>
        /// <param name="cylinder">The cylinder to updatee</param>
        /// <param name="pressureSensorStatus">The pressure sensor status of the cylinder</param>
        public void UpdateSensorStatus(int cylinder, RTCDCCylinderPressureSensorStatus pressureSensorStatus)
        {
            // A null status clears this cylinder's cells instead of writing flags.
            if (null == pressureSensorStatus)
            {
                ResetSensorStatus(cylinder);
                return;
            }

            // The guard matches the 20-slot arrays in each row, so an out-of-range cylinder number
            // is ignored rather than indexing past the array.
            if (cylinder > 0 && cylinder <= 20)
            {
                mRows[0].Update(cylinder, pressureSensorStatus.OpenCircuit);
                mRows[1].Update(cylinder, pressureSensorStatus.ShortCircuit);
                mRows[2].Update(cylinder, pressureSensorStatus.Noise);
                mRows[3].Update(cylinder, pressureSensorStatus.DriftedLow);
                mRows[4].Update(cylinder, pressureSensorStatus.DriftedHigh);
                mRows[5].Update(cylinder, pressureSensorStatus.PeggingError);
                mRows[6].Update(cylinder, pressureSensorStatus.DataValiditySuspect);
                mRows[7].Update(cylinder, pressureSensorStatus.SensorNonResponsive);
            }
        }

        /// <summary>
        /// Resets the cylinder sensor status
        /// </summary>
        /// <param name="cylinder">The cylinder to reset</param>
        public void ResetSensorStatus(int cylinder)
        {
            if (cylinder > 0 && cylinder <= 20)
            {
                // Resets the cylinder in every row. Cells that are already null raise no
                // notification.
                foreach (CylinderHealthStatusTableRow row in mRows)
                {
                    row.Reset(cylinder);
                }
            }
        }

        /// <summary>
        /// Clears all data
        /// </summary>
        public void Clear()
        {
            // Resets cylinders 1 to 20 one at a time, so every row is cleared in every cylinder
            // column.
            for (int cylinder = 1; cylinder <= 20; ++cylinder)
            {
                ResetSensorStatus(cylinder);
            }
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
