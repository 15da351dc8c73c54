/*
 * Wraps one datalog item for display in a tree, exposing its name and a label that marks
 * multi-element items as arrays. Every property reads the item's descriptor at the time it is
 * asked, so nothing is cached.
 */
using System.ComponentModel;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
  public sealed class DatalogRecordItemDescriptionTreeViewModel : INotifyPropertyChanged
  {
    private IDatalogItem mDatalogItem;

    #region Properties
    public IDatalogItem Item
    {
      get
      {
        return mDatalogItem;
      }
    }

    public bool IsArray
    {
      get
      {
        // An item counts as an array only when its descriptor length is greater than one, so a
        // length of 0 or 1 is treated as a scalar.
        return mDatalogItem.Descriptor.Length > 1;
      }
    }

    public string Name
    {
      get
      {
        return mDatalogItem.Descriptor.Name;
      }
    }

    public string DisplayText
    {
      get
      {
        if (IsArray)
        {
          // Example: name "Speed" with length 8 gives "Speed (1x8)".
          return string.Format("{0} (1x{1})", Name, mDatalogItem.Descriptor.Length);
        }
        // A null name becomes an empty string for scalars, and string.Format also renders a null
        // name as empty in the array branch.
        return Name != null ? Name : "";
      }
    }
    #endregion

    public DatalogRecordItemDescriptionTreeViewModel(IDatalogItem datalogItem)
    {
      mDatalogItem = datalogItem;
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
