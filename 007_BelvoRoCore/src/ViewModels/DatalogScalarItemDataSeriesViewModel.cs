/*
 * Turns one scalar datalog item into a chart data series. X values are 1-based sample positions
 * and Y values are the samples converted to double. The constructor creates the series, names it
 * after the item's descriptor and fills it once through UpdateValues; nothing refills it later.
 * The display name joins the owning upload's name with the descriptor name. An item that is not
 * one of the recognized scalar record item types makes construction throw.
 */
using System;
using System.ComponentModel;
using SciChart.Charting.Model.DataSeries;
using Obtanix.Datalog.Common;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
  public sealed class DatalogScalarItemDataSeriesViewModel : INotifyPropertyChanged
  {
    private DatalogUpload mParent;
    private IDatalogItem mDatalogItem;
    private XyDataSeries<int, double> mDataSeries;

    public IDatalogItem Item
    {
      get
      {
        return mDatalogItem;
      }
    }

    public string Name
    {
      get
      {
        // Example: upload "Run1" and item "Rpm" give "Run1.Rpm".
        return mParent.Name + "." + mDatalogItem.Descriptor.Name;
      }
    }

    public int Count
    {
      get
      {
        // After construction this equals the item's sample count, because UpdateValues appends one
        // point per sample.
        return mDataSeries.Count;
      }
    }

    public IDataSeries<int, double> DataSeries
    {
      get
      {
        return mDataSeries;
      }
    }

    public DatalogScalarItemDataSeriesViewModel(DatalogUpload parent, IDatalogItem datalogItem)
    {
      mParent = parent;
      mDatalogItem = datalogItem;
      // The series gets the bare descriptor name, not the dotted Name above. The item's sample
      // count is passed as the constructor argument.
      mDataSeries = new XyDataSeries<int, double>(mDatalogItem.Count) { SeriesName = datalogItem.Descriptor.Name };
      // The series is filled here, so an unsupported item type surfaces as an ArgumentException
      // from the constructor.
      UpdateValues();
    }

    /// <summary>
    /// Tests the item's concrete type in a fixed order and casts it so its typed indexer can be
    /// read. Each branch appends (index + 1, value) for every sample. Example: samples 3 and 5
    /// become the points (1, 3.0) and (2, 5.0).
    /// </summary>
    private void UpdateValues()
    {
      if (mDatalogItem is BooleanScalarDatalogRecordItem)
      {
        BooleanScalarDatalogRecordItem item = (BooleanScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is UInt8ScalarDatalogRecordItem)
      {
        UInt8ScalarDatalogRecordItem item = (UInt8ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is Int8ScalarDatalogRecordItem)
      {
        Int8ScalarDatalogRecordItem item = (Int8ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is UInt16ScalarDatalogRecordItem)
      {
        UInt16ScalarDatalogRecordItem item = (UInt16ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is Int16ScalarDatalogRecordItem)
      {
        Int16ScalarDatalogRecordItem item = (Int16ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is UInt32ScalarDatalogRecordItem)
      {
        UInt32ScalarDatalogRecordItem item = (UInt32ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          // Every unsigned 32-bit value converts to double exactly, so the full range plots
          // without loss.
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is Int32ScalarDatalogRecordItem)
      {
        Int32ScalarDatalogRecordItem item = (Int32ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else if (mDatalogItem is Float32ScalarDatalogRecordItem)
      {
        Float32ScalarDatalogRecordItem item = (Float32ScalarDatalogRecordItem)mDatalogItem;
        for (int index = 0; index < mDatalogItem.Count; index++)
        {
          // Single-precision values widen to double exactly.
          mDataSeries.Append(index + 1, Convert.ToDouble(item[index]));
        }
      }
      else
      {
        // Reached for any item whose type matches none of the branches above.
        throw new ArgumentException("Invalid argument type.  Must be a scalar datalog item type.");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void UpdateProperty(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
