/*
 * Holds the state tree items as an observable collection and adds two commands: one sets IsChecked
 * to true on every item, the other sets it to false. Both commands are enabled only while the
 * collection holds at least one item.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using MotoSim.Common.Commands;
using Obtanix.Datalog.Common;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
  public sealed class DatalogStateCollectionTreeViewModel : ObservableCollection<DatalogStateTreeViewModel>, INotifyPropertyChanged
  {
    private ICommand mCheckAllCommand;
    private ICommand mUncheckAllCommand;

    public ICommand CheckAllCommand
    {
      get
      {
        return mCheckAllCommand;
      }
    }

    public ICommand UncheckAllCommand
    {
      get
      {
        return mUncheckAllCommand;
      }
    }

    public DatalogStateCollectionTreeViewModel()
    {
      mCheckAllCommand = new RelayCommand(ExecuteCheckAllCommand, CanExecuteCheckAllCommand);
      mUncheckAllCommand = new RelayCommand(ExecuteUncheckAllCommand, CanExecuteUncheckAllCommand);
    }

    #region ICommand Methods

    /// <summary>
    /// Determines whether the check all command is valid.
    /// </summary>
    private bool CanExecuteCheckAllCommand(object parameter)
    {
      // Count is read each time the command is queried, so the command becomes available once an
      // item is present when it is next asked.
      return (this.Count > 0);
    }

    /// <summary>
    /// Checks each state in the collection.
    /// </summary>
    private void ExecuteCheckAllCommand(object parameter)
    {
      foreach (var viewModel in this)
      {
        // Each item's setter raises its own IsChecked notification; the collection itself raises
        // no event here.
        viewModel.IsChecked = true;
      }
    }

    /// <summary>
    /// Determines whether the uncheck all command is valid.
    /// </summary>
    private bool CanExecuteUncheckAllCommand(object parameter)
    {
      return (this.Count > 0);
    }

    /// <summary>
    /// Unchecks each state in the collection.
    /// </summary>
    private void ExecuteUncheckAllCommand(object parameter)
    {
      foreach (var viewModel in this)
      {
        // Clears the same flag on each item; an empty collection leaves the loop with nothing to
        // do.
        viewModel.IsChecked = false;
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
