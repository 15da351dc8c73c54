/*
 * Holds the uploaded-datalog view models shown in a tree and passes the shared filter text to each
 * of them, so every child filters its own items. Three relay commands check, uncheck or delete
 * entries. Their availability is worked out from the current contents each time it is queried.
 * GetItems and Exists search across all children for lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using MotoSim.Common.Commands;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Used so the user can upload a datalog.
    /// </summary>
    public sealed class DatalogUploadCollectionTreeViewModel : ObservableCollection<DatalogUploadTreeViewModel>, INotifyPropertyChanged
    {
        private string mFilterText;
        private ICommand mCheckAllCommand;
        private ICommand mUncheckAllCommand;
        private ICommand mDeleteCheckedCommand;

        public ICommand CheckAllCommand
        {
            get { return mCheckAllCommand; }
        }

        public ICommand UncheckAllCommand
        {
            get { return mUncheckAllCommand; }
        }

        public ICommand DeleteCheckedCommand
        {
            get { return mDeleteCheckedCommand; }
        }

        public string FilterText
        {
            get { return mFilterText; }
            set
            {
                mFilterText = value;
                // Only children already in the collection receive the text; adding a child later
                // does not apply it.
                foreach (DatalogUploadTreeViewModel item in this)
                {
                    item.FilterText = value;
                }
                UpdateProperty("FilterText");
            }
        }

        public DatalogUploadCollectionTreeViewModel() : base()
        {
            mCheckAllCommand = new RelayCommand(ExecuteCheckAllCommand, CanExecuteCheckAllCommand);
            mUncheckAllCommand = new RelayCommand(ExecuteUncheckAllCommand, CanExecuteUncheckAllCommand);
            mDeleteCheckedCommand = new RelayCommand(ExecuteDeleteCheckedCommand, CanExecuteDeleteCheckedCommand);
        }

        private bool CanExecuteCheckAllCommand(object parameter)
        {
            // Check and uncheck need at least one entry. Setting a child's IsChecked also cascades
            // to all of that child's items.
            return this.Count > 0;
        }

        private void ExecuteCheckAllCommand(object parameter)
        {
            foreach (DatalogUploadTreeViewModel item in this)
            {
                item.IsChecked = true;
            }
        }

        private bool CanExecuteUncheckAllCommand(object parameter)
        {
            return this.Count > 0;
        }

        private void ExecuteUncheckAllCommand(object parameter)
        {
            foreach (DatalogUploadTreeViewModel item in this)
            {
                item.IsChecked = false;
            }
        }

        private bool CanExecuteDeleteCheckedCommand(object parameter)
        {
            // Enabled when any entry is checked. For example, three entries with one checked
            // enables delete, and none checked disables it.
            return this.Any(x => x.IsChecked);
        }

        private void ExecuteDeleteCheckedCommand(object parameter)
        {
            // ToArray takes a snapshot first, because removing from the collection while
            // enumerating it directly would make the enumerator throw.
            foreach (DatalogUploadTreeViewModel item in this.Where(x => x.IsChecked).ToArray())
            {
                Remove(item);
            }
        }

        public IEnumerable<DatalogUploadItemTreeViewModel> GetItems(Predicate<DatalogUploadItemTreeViewModel> predicate)
        {
            // Gathers every child's full item list into a new list in collection order, using the
            // unfiltered list rather than the filtered view. Items hidden by a filter can
            // therefore still match the predicate.
            List<DatalogUploadItemTreeViewModel> retVal = new List<DatalogUploadItemTreeViewModel>();

            foreach (DatalogUploadTreeViewModel x in this)
            {
                foreach (DatalogUploadItemTreeViewModel y in x.Items)
                {
                    if (predicate(y)) retVal.Add(y);
                }
            }

            return retVal;
        }

        public bool Exists(string datalogId)
        {
            foreach (DatalogUploadTreeViewModel x in this)
            {
                // Linear scan using ordinal string equality on the upload Id; the first match ends
                // the search.
                if (x.DatalogUpload.Id == datalogId) return true;
            }

            return false;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
