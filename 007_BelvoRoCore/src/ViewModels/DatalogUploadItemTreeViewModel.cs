/*
 * Represents one datalog item in an upload tree and lets the user drag it out of the tree. A
 * left-button press records the start position in the mouse manager and captures the mouse to the
 * pressed element. Later mouse moves over that element start a copy drag carrying this view model
 * once the pointer has moved more than 10 units on either axis. The chart's drop logic reads the
 * item, its parent upload, IsArray and IsChecked from the dragged object. The checked and selected
 * states are plain flags that raise change notifications.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BelvoRo.Core.Interfaces;
using MotoSim.Common.Commands;
using MotoSim.Common.Managers;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
  public sealed class DatalogUploadItemTreeViewModel : INotifyPropertyChanged
  {
    private DatalogUploadTreeViewModel mParent;
    private IDatalogItem mDatalogItem;
    private bool mIsChecked;
    private bool mIsSelected;
    /// <summary>
    /// Holds the press position between the button-down and mouse-move commands; each tree item has
    /// its own manager.
    /// </summary>
    private MouseManager mMouseManager;

    private ICommand mPreviewMouseLeftButtonDownCommand;
    private ICommand mMouseMoveCommand;

    #region Properties

    public ICommand PreviewMouseLeftButtonDownCommand
    {
      get
      {
        return mPreviewMouseLeftButtonDownCommand;
      }
    }

    public ICommand MouseMoveCommand
    {
      get
      {
        return mMouseMoveCommand;
      }
    }

    public DatalogUploadTreeViewModel Parent
    {
      get
      {
        return mParent;
      }
    }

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
        // The array rule is more than one element, and chart drops reject items for which this is
        // true.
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
          return string.Format("{0} (1x{1})", Name, mDatalogItem.Descriptor.Length);
        }
        return Name != null ? Name : "";
      }
    }

    /// <summary>
    /// Passes through the item's sample count.
    /// </summary>
    public int Count
    {
      get
      {
        return mDatalogItem.Count;
      }
    }

    public bool IsChecked
    {
      get
      {
        return mIsChecked;
      }
      set
      {
        mIsChecked = value;
        UpdateProperty("IsChecked");
      }
    }

    public bool IsSelected
    {
      get
      {
        return mIsSelected;
      }
      set
      {
        mIsSelected = value;
        UpdateProperty("IsSelected");
      }
    }
    #endregion

    public DatalogUploadItemTreeViewModel(DatalogUploadTreeViewModel parent, IDatalogItem datalogItem)
    {
      mParent = parent;
      mDatalogItem = datalogItem;
      mPreviewMouseLeftButtonDownCommand = new RelayCommand(ExecutePreviewMouseLeftButtonDownCommand, CanExecutePreviewMouseLeftButtonDownCommand);
      mMouseMoveCommand = new RelayCommand(ExecuteMouseMoveCommand, CanExecuteMouseMoveCommand);
      mMouseManager = new MouseManager();
    }

    #region ICommand Methods

    private bool CanExecutePreviewMouseLeftButtonDownCommand(object parameter)
    {
      return (parameter is UIElement);
    }

    private void ExecutePreviewMouseLeftButtonDownCommand(object parameter)
    {
      var viewer = parameter as UIElement;
      // Restarting the manager with the press position makes later offsets relative to this press.
      mMouseManager.Restart(Mouse.GetPosition(viewer));
      // Capture keeps mouse moves routed to this element, and the move command checks for that
      // capture before dragging.
      Mouse.Capture(viewer);
    }

    /// <summary>
    /// Determines whether the mouse move command is valid.
    /// </summary>
    private bool CanExecuteMouseMoveCommand(object parameter)
    {
      return (parameter is UIElement);
    }

    /// <summary>
    /// Starts dragging this item once the mouse has moved far enough
    /// with the left button held down.
    /// </summary>
    private void ExecuteMouseMoveCommand(object parameter)
    {
      UIElement viewer = parameter as UIElement;
      // A drag can start only from the element captured on press; moves over any other element are
      // ignored.
      if ((Mouse.Captured == viewer) && (viewer != null))
      {
        // If the button is no longer down, capture is released and no drag starts, so a stray move
        // after release cannot begin a drag.
        if (Mouse.LeftButton != MouseButtonState.Pressed)
        {
          // The mouse state is messed up, so just release the captured object and wait
          // for another command..
          Mouse.Capture(null);
          return;
        }

        Point offsetFromStart = mMouseManager.GetOffsets(Mouse.GetPosition(viewer));
        // The threshold of 10 on either axis keeps plain clicks from starting a drag: an offset of
        // (12, 3) starts one, (5, 5) does not. Only values above 10 count, so whether moves left
        // or up qualify depends on how GetOffsets signs them. DoDragDrop blocks until the drop
        // ends and passes this view model as the payload the chart's drop command looks for.
        if ((offsetFromStart.X > 10) || (offsetFromStart.Y > 10))
        {
          // Drag
          DragDrop.DoDragDrop(viewer, this, DragDropEffects.Copy);
        }
      }
    }
    #endregion

    #region INotifyPropertyChanged Methods

    public event PropertyChangedEventHandler PropertyChanged;

    private void UpdateProperty(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion
  }
}
