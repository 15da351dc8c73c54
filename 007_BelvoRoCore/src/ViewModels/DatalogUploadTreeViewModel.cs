/*
 * Presents one DatalogUpload as a tree node in which each item of the upload gets a child view
 * model. A collection view over those children filters them by matching their names against a
 * regular expression. Checking the node cascades to every child. Setting non-blank filter text
 * also expands the node when something still matches. Two mouse commands implement dragging: the
 * preview button-down command records a start point, and the move command starts a copy drag of
 * this whole view model once the pointer has moved far enough and a checked, visible child exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Obtanix.Datalog.Common;
using Obtanix.Datalog.Interfaces;
using MotoSim.Common.Commands;
using MotoSim.Common.Managers;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Used for display purposes.
    /// </summary>
    public sealed class DatalogUploadTreeViewModel : INotifyPropertyChanged
    {
        private DatalogUpload mDatalogUpload;
        private bool mIsChecked;
        private bool mIsExpanded;
        private ObservableCollection<DatalogUploadItemTreeViewModel> mItems;
        private MouseManager mMouseManager;
        private string mFilterText;
        private ICollectionView mFilteredView;
        private ICommand mPreviewMouseLeftButtonDownCommand;
        private ICommand mMouseMoveCommand;

        public ICommand PreviewMouseLeftButtonDownCommand
        {
            get { return mPreviewMouseLeftButtonDownCommand; }
        }

        public ICommand MouseMoveCommand
        {
            get { return mMouseMoveCommand; }
        }

        public DatalogUpload DatalogUpload
        {
            get { return mDatalogUpload; }
        }

        public DateTime Timestamp
        {
            get { return mDatalogUpload.Timestamp; }
        }

        public string DisplayText
        {
            get { return String.Format("{0} [{1}] ({2} records)", Name, Timestamp, Count); }
        }

        public string Name
        {
            get { return mDatalogUpload.Name; }
        }

        public int Count
        {
            // The largest record count among the upload's items, e.g. items holding 120 and 80
            // records give 120. An upload with no items gives 0, and DisplayText reads this.
            get { return mDatalogUpload.Select(x => x.Count).DefaultIfEmpty(0).Max(); }
        }

        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                mIsChecked = value;
                // Cascades to all children, including ones the current filter hides.
                foreach (DatalogUploadItemTreeViewModel item in mItems)
                {
                    item.IsChecked = value;
                }
                UpdateProperty("IsChecked");
            }
        }

        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set
            {
                mIsExpanded = value;
                UpdateProperty("IsExpanded");
            }
        }

        public IEnumerable<DatalogUploadItemTreeViewModel> Items
        {
            get { return mItems; }
        }

        public ICollectionView FilteredItems
        {
            get { return mFilteredView; }
        }

        public string FilterText
        {
            get { return mFilterText; }
            set
            {
                mFilterText = value;

                // Null, empty or whitespace-only text removes the filter so all children show; any
                // other text filters by regex.
                if (String.IsNullOrWhiteSpace(mFilterText))
                {
                    mFilteredView.Filter = null;
                }
                else
                {
                    mFilteredView.Filter = RegexFilter;
                }

                // Assigning Filter refreshes the view, so IsEmpty reflects the new filter. The
                // node expands when at least one child matches, but it is never collapsed here.
                if (!FilteredItems.IsEmpty)
                {
                    IsExpanded = true;
                }

                UpdateProperty("FilterText");
            }
        }

        public DatalogUploadTreeViewModel(DatalogUpload datalogUpload)
        {
            mDatalogUpload = datalogUpload;
            mItems = new ObservableCollection<DatalogUploadItemTreeViewModel>();
            // The default view belongs to this newly created collection, so its filter affects
            // only this node's children. Items keeps exposing the unfiltered list.
            mFilteredView = CollectionViewSource.GetDefaultView(mItems);
            mIsChecked = false;

            // Children are built once from the upload's contents during construction.
            foreach (IDatalogItem item in mDatalogUpload)
            {
                mItems.Add(new DatalogUploadItemTreeViewModel(this, item));
            }

            mMouseManager = new MouseManager();
            mPreviewMouseLeftButtonDownCommand = new RelayCommand(ExecutePreviewMouseLeftButtonDownCommand, CanExecutePreviewMouseLeftButtonDownCommand);
            mMouseMoveCommand = new RelayCommand(ExecuteMouseMoveCommand, CanExecuteMouseMoveCommand);
        }

        private bool CanExecutePreviewMouseLeftButtonDownCommand(object parameter)
        {
            // Both commands accept only a UIElement because the mouse position is read relative to
            // the element passed in.
            return (parameter is UIElement);
        }

        private void ExecutePreviewMouseLeftButtonDownCommand(object parameter)
        {
            UIElement element = (parameter as UIElement);

            // Resets the drag origin to the press position relative to the element, and MouseMove
            // measures against this origin.
            mMouseManager.Restart(Mouse.GetPosition(element));
        }

        private bool CanExecuteMouseMoveCommand(object parameter)
        {
            return (parameter is UIElement);
        }

        private void ExecuteMouseMoveCommand(object parameter)
        {
            UIElement element = (parameter as UIElement);
            if (element != null)
            {
                // Disallow drag and drop if the left mouse button isn't down.
                if (Mouse.LeftButton != MouseButtonState.Pressed) return;

                // disallow drag and drop if there are no checked items that pass the filter
                if (!mItems.Any(x => x.IsChecked && mFilteredView.Contains(x))) return;

                Point offsets = mMouseManager.GetOffsets(Mouse.GetPosition(element));
                // A drag starts when either offset exceeds 10. For example, offsets of 12 and 3
                // start a drag, while 8 and 9 do not.
                if ((offsets.X > 10) || (offsets.Y > 10))
                {
                    // The drag payload is this node itself, with Copy as the only allowed effect.
                    DragDrop.DoDragDrop(element, this, DragDropEffects.Copy);
                }
            }
        }

        /// <summary>
        /// The filter function.
        /// </summary>
        private bool RegexFilter(object obj)
        {
            try
            {
                DatalogUploadItemTreeViewModel item = (obj as DatalogUploadItemTreeViewModel);
                if (item != null)
                {
                    // Case-sensitive regex match anywhere in the name. For example, the filter
                    // "Spd" matches "EngSpd1" but not "engspd".
                    return (Regex.IsMatch(item.Name, mFilterText));
                }

                return false;
            }
            catch
            {
                // An invalid pattern, such as an unclosed bracket, or a null name throws inside
                // Regex.IsMatch. Catching it hides the item instead of failing the view refresh,
                // so a half-typed pattern shows nothing.
                return false;
            }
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
