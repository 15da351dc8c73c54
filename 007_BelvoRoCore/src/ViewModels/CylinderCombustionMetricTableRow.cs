/*
 * Holds one combustion metric's averaged value for up to twenty cylinders as a table row that a
 * bound view can display. The constructor fixes which metric the row shows. Update picks that
 * metric's Average from a statistics object and stores it in the cylinder's slot. It raises
 * PropertyChanged under the matching CylinderNNMetricValue name only when the value actually
 * changes. Reset clears a slot back to null, and a per-cylinder flag records whether Update has
 * changed the slot since the last effective Reset. All public methods take 1-based cylinder
 * numbers and index the 20-slot arrays with cylinder - 1.
 */
#region Using Directives

using System.ComponentModel;
using System.Linq;

using BelvoRo.Core.Models;

#endregion

namespace BelvoRo.Core.ViewModels
{
  public sealed class CylinderCombustionMetricTableRow : INotifyPropertyChanged
  {
    #region Member Variables

    /// <summary>
    /// Selects both the label MetricType returns and the statistic Update reads; the SOC
    /// initializer is replaced by the constructor argument, and nothing in the class changes it
    /// afterwards.
    /// </summary>
    private CylinderCombustionMetric mCombustionMetric = CylinderCombustionMetric.SOC;
    /// <summary>
    /// One nullable value per cylinder at index cylinder number - 1, where null means no value; the
    /// twenty CylinderNNMetricValue properties read and write these slots directly.
    /// </summary>
    private double?[] mMetrics = null;
    /// <summary>
    /// Runs parallel to mMetrics: an entry becomes true once Update has changed that cylinder's
    /// value, and false again after Reset clears a non-null value.
    /// </summary>
    private bool[] mHasUpdatedSinceLastReset;

    #endregion Member Variables

    #region Properties

    /// <summary>
    /// Column header text with units for the row's metric; a metric not listed here gets an empty
    /// string.
    /// </summary>
    public string MetricType
    {
      get
      {
        switch(mCombustionMetric)
        {
          case CylinderCombustionMetric.SOC: return "SOC [°ATDC]";
          case CylinderCombustionMetric.CA10: return "CA10 [°ATDC]";
          case CylinderCombustionMetric.CAx1: return "CAx1 [°ATDC]";
          case CylinderCombustionMetric.CA50: return "CA50 [°ATDC]";
          case CylinderCombustionMetric.CAx2: return "CAx2 [°ATDC]";
          case CylinderCombustionMetric.CA90: return "CA90 [°ATDC]";
          case CylinderCombustionMetric.COVOfIMEP: return "COV (IMEP) [%]";
          case CylinderCombustionMetric.PeakLocation: return "Peak [°ATDC]";
          case CylinderCombustionMetric.PeakPressure: return "Peak [bar]";
          case CylinderCombustionMetric.MisfirePercent: return "Misfire [%]";
          case CylinderCombustionMetric.LatefirePercent: return "Latefire [%]";
          case CylinderCombustionMetric.PMEP: return "PMEP [bar]";
          case CylinderCombustionMetric.IMEPGross: return "IMEPGross [bar]";
          case CylinderCombustionMetric.IMEPNet: return "IMEPNet [bar]";
          case CylinderCombustionMetric.KnockIntensity: return "Knock Intensity [%]";
          case CylinderCombustionMetric.CombustionIntensity: return "Combustion Intensity [%]";
          case CylinderCombustionMetric.ROPRMax: return "ROPR [bar/°CA]";
          case CylinderCombustionMetric.MaxKnockPressure: return "Max Knock Pressure [bar]";
          case CylinderCombustionMetric.KnockRippleSum: return "Knock Ripple Sum [bar]";
          default: return string.Empty;
        }
      }
    }

    /// <summary>
    /// Each CylinderNNMetricValue property maps to slot NN - 1, e.g. Cylinder01 to mMetrics[0] and
    /// Cylinder20 to mMetrics[19]. The names must keep the two-digit form that Update and Reset
    /// build with string.Format, or bound views will not hear the change.
    /// </summary>
    public double? Cylinder01MetricValue
    {
      get { return mMetrics[0]; }
      // The setter is private, so outside code changes slots only through Update and Reset, which
      // write the array and raise the same property name themselves.
      private set
      {
        mMetrics[0] = value;
        UpdateProperty("Cylinder01MetricValue");
      }
    }

    public double? Cylinder02MetricValue
    {
      get { return mMetrics[1]; }
      private set
      {
        mMetrics[1] = value;
        UpdateProperty("Cylinder02MetricValue");
      }
    }

    public double? Cylinder03MetricValue
    {
      get { return mMetrics[2]; }
      private set
      {
        mMetrics[2] = value;
        UpdateProperty("Cylinder03MetricValue");
      }
    }

    public double? Cylinder04MetricValue
    {
      get { return mMetrics[3]; }
      private set
      {
        mMetrics[3] = value;
        UpdateProperty("Cylinder04MetricValue");
      }
    }

    public double? Cylinder05MetricValue
    {
      get { return mMetrics[4]; }
      private set
      {
        mMetrics[4] = value;
        UpdateProperty("Cylinder05MetricValue");
      }
    }

    public double? Cylinder06MetricValue
    {
      get { return mMetrics[5]; }
      private set
      {
        mMetrics[5] = value;
        UpdateProperty("Cylinder06MetricValue");
      }
    }

    public double? Cylinder07MetricValue
    {
      get { return mMetrics[6]; }
      private set
      {
        mMetrics[6] = value;
        UpdateProperty("Cylinder07MetricValue");
      }
    }

    public double? Cylinder08MetricValue
    {
      get { return mMetrics[7]; }
      private set
      {
        mMetrics[7] = value;
        UpdateProperty("Cylinder08MetricValue");
      }
    }
    public double? Cylinder09MetricValue
    {
      get { return mMetrics[8]; }
      private set
      {
        mMetrics[8] = value;
        UpdateProperty("Cylinder09MetricValue");
      }
    }
    public double? Cylinder10MetricValue
    {
      get { return mMetrics[9]; }
      private set
      {
        mMetrics[9] = value;
        UpdateProperty("Cylinder10MetricValue");
      }
    }
    public double? Cylinder11MetricValue
    {
      get { return mMetrics[10]; }
      private set
      {
        mMetrics[10] = value;
        UpdateProperty("Cylinder11MetricValue");
      }
    }
    public double? Cylinder12MetricValue
    {
      get { return mMetrics[11]; }
      private set
      {
        mMetrics[11] = value;
        UpdateProperty("Cylinder12MetricValue");
      }
    }

    public double? Cylinder13MetricValue
    {
      get { return mMetrics[12]; }
      private set
      {
        mMetrics[12] = value;
        UpdateProperty("Cylinder13MetricValue");
      }
    }

    public double? Cylinder14MetricValue
    {
      get { return mMetrics[13]; }
      private set
      {
        mMetrics[13] = value;
        UpdateProperty("Cylinder14MetricValue");
      }
    }
    public double? Cylinder15MetricValue
    {
      get { return mMetrics[14]; }
      private set
      {
        mMetrics[14] = value;
        UpdateProperty("Cylinder15MetricValue");
      }
    }
    public double? Cylinder16MetricValue
    {
      get { return mMetrics[15]; }
      private set
      {
        mMetrics[15] = value;
        UpdateProperty("Cylinder16MetricValue");
      }
    }
    public double? Cylinder17MetricValue
    {
      get { return mMetrics[16]; }
      private set
      {
        mMetrics[16] = value;
        UpdateProperty("Cylinder17MetricValue");
      }
    }
    public double? Cylinder18MetricValue
    {
      get { return mMetrics[17]; }
      private set
      {
        mMetrics[17] = value;
        UpdateProperty("Cylinder18MetricValue");
      }
    }
    public double? Cylinder19MetricValue
    {
      get { return mMetrics[18]; }
      private set
      {
        mMetrics[18] = value;
        UpdateProperty("Cylinder19MetricValue");
      }
    }
    public double? Cylinder20MetricValue
    {
      get { return mMetrics[19]; }
      private set
      {
        mMetrics[19] = value;
        UpdateProperty("Cylinder20MetricValue");
      }
    }
    #endregion Properties

    #region Creation

    public CylinderCombustionMetricTableRow(CylinderCombustionMetric metric)
    {
      mCombustionMetric = metric;
      mMetrics = new double?[20];
      // The new array already holds null in each slot; the loop keeps every cylinder starting with
      // no value.
      for(int cylinder = 0; cylinder < mMetrics.Length; ++cylinder) { mMetrics[cylinder] = (double?)null; }
      // All flags start false because no cylinder has been updated yet.
      mHasUpdatedSinceLastReset = new bool[20];
    }

    #endregion Creation

    #region Methods

    /// <summary>
    /// Takes a 1-based cylinder number from 1 to 20; 0 or 21 indexes outside the arrays and throws
    /// IndexOutOfRangeException. statistics must be non-null for any metric listed in the switch.
    /// </summary>
    public void Update(int cylinder, CylinderCombustionMetricStatistics statistics)
    {
      // Stays null when the row's metric is not one of the switch cases, so such a row writes null
      // into the slot.
      double? newAverage = null;

      // Reads only the Average of the statistic that matches this row's metric; every other
      // statistic in the object is ignored.
      switch(mCombustionMetric)
      {
        case CylinderCombustionMetric.SOC: newAverage = statistics.SOC.Average; break;
        case CylinderCombustionMetric.CA10: newAverage = statistics.CA10.Average; break;
        case CylinderCombustionMetric.CAx1: newAverage = statistics.CAx1.Average; break;
        case CylinderCombustionMetric.CA50: newAverage = statistics.CA50.Average; break;
        case CylinderCombustionMetric.CAx2: newAverage = statistics.CAx2.Average; break;
        case CylinderCombustionMetric.CA90: newAverage = statistics.CA90.Average; break;
        case CylinderCombustionMetric.COVOfIMEP: newAverage = statistics.COVOfIMEP.Average; break;
        case CylinderCombustionMetric.PeakLocation: newAverage = statistics.PeakLocation.Average; break;
        case CylinderCombustionMetric.PeakPressure: newAverage = statistics.PeakPressure.Average; break;
        case CylinderCombustionMetric.MisfirePercent: newAverage = statistics.MisfirePercent.Average; break;
        case CylinderCombustionMetric.LatefirePercent: newAverage = statistics.LatefirePercent.Average; break;
        case CylinderCombustionMetric.PMEP: newAverage = statistics.PMEP.Average; break;
        case CylinderCombustionMetric.IMEPGross: newAverage = statistics.IMEPGross.Average; break;
        case CylinderCombustionMetric.IMEPNet: newAverage = statistics.IMEPNet.Average; break;
        case CylinderCombustionMetric.KnockIntensity: newAverage = statistics.KnockIntensity.Average; break;
        case CylinderCombustionMetric.CombustionIntensity: newAverage = statistics.CombustionIntensity.Average; break;
        case CylinderCombustionMetric.ROPRMax: newAverage = statistics.ROPRMax.Average; break; 
        case CylinderCombustionMetric.MaxKnockPressure: newAverage = statistics.MaxKnockPressure.Average; break;
        case CylinderCombustionMetric.KnockRippleSum: newAverage = statistics.KnockRippleSum.Average; break;
      }

      // If the new metric is different from the current metric value, update the value and send notifications
      if(mMetrics[cylinder - 1] != newAverage)
      {
        // Reached only when the lifted != finds a change: null against null counts as equal, but
        // 12.5 against null, or 12.5 against 12.6, does not.
        mMetrics[cylinder - 1] = newAverage;
        // Builds the property name from the 1-based number with two digits, e.g. cylinder 3 gives
        // Cylinder03MetricValue, whose getter reads the slot just written.
        UpdateProperty(string.Format("Cylinder{0:00}MetricValue", cylinder));
        // The flag is set only on a real change, so repeated Updates with the same average leave
        // it as it was; a change from a value to null also sets it.
        mHasUpdatedSinceLastReset[cylinder - 1] = true;
      }
    }

    /// <summary>
    /// Does nothing when the slot is already null, and the flag is then left untouched too. A
    /// cylinder that Update changed to null therefore keeps a true flag after Reset.
    /// </summary>
    public void Reset(int cylinder)
    {
      if(mMetrics[cylinder - 1] != null)
      {
        mMetrics[cylinder - 1] = null;
        UpdateProperty(string.Format("Cylinder{0:00}MetricValue", cylinder));
        mHasUpdatedSinceLastReset[cylinder - 1] = false;
      }
    }

    /// <summary>
    /// Determines if the metric value has been updated since the last call to Reset()
    /// </summary>
    public bool HasUpdatedSinceLastReset(int cylinder)
    {
      // Uses the same 1-based indexing as Update and reads the flag without changing it.
      return mHasUpdatedSinceLastReset[cylinder - 1];
    }

    public double? GetMetricForCylinder(int cylinder)
    {
      // Returns the stored average, or null if the cylinder has no value yet or was reset.
      return mMetrics[cylinder - 1];
    }

    #endregion Methods

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged only when a handler is attached; with none, changes are stored
    /// without notice.
    /// </summary>
    private void UpdateProperty(string propertyName)
    {
      if(PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
  }
}
