/*
 * Wraps one GenericDatalogInterface for a tree view and exposes its name, state, record counters
 * and layout settings as bindable properties that are read live from the wrapped datalog. It also
 * keeps a child list of record-item view models. The constructor subscribes to the interface's
 * update and upload events. Update results rebuild the child list when its size stops matching the
 * datalog, then re-announce every counter. Upload results only re-announce the display text, state
 * and count.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Obtanix.Datalog.Enumerations;
using Obtanix.Datalog.Common;
using Obtanix.Datalog.Interfaces;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class DatalogStateTreeViewModel : INotifyPropertyChanged
    {
        private GenericDatalogInterface mDatalogInterface;
        private bool mIsChecked;
        private ObservableCollection<DatalogRecordItemDescriptionTreeViewModel> mRecordItems;

        public GenericDatalogInterface Datalog
        {
            get { return mDatalogInterface; }
        }

        public string DisplayText
        {
            // Combines the name and the current state. For example, a datalog named Log1 gives
            // "Log1 [" followed by the state text and "]". It is re-raised after both updates and
            // uploads because the state can change in either.
            get { return string.Format("{0} [{1}]", this.Name, this.State); }
        }

        public string Name
        {
            get { return mDatalogInterface.Name; }
        }

        public int Count
        {
            // OnDatalogUpdate compares this count from the wrapped datalog with the child list
            // size to decide whether to rebuild.
            get { return mDatalogInterface.Datalog.Count; }
        }

        public uint RecordCount
        {
            get { return mDatalogInterface.Datalog.RecordCount; }
        }

        public uint RecordCapacity
        {
            get { return mDatalogInterface.Datalog.RecordCapacity; }
        }

        public uint RecordMaxCapacity
        {
            get { return mDatalogInterface.Datalog.RecordMaxCapacity; }
        }

        public DatalogState State
        {
            get { return mDatalogInterface.Datalog.State; }
        }

        public DatalogEndianness Endianness
        {
            get { return mDatalogInterface.Datalog.Endianness; }
        }

        public DatalogFillBehavior FillBehavior
        {
            get { return mDatalogInterface.Datalog.FillBehavior; }
        }

        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                mIsChecked = value;
                UpdateProperty("IsChecked");
            }
        }

        public IEnumerable<DatalogRecordItemDescriptionTreeViewModel> RecordItems
        {
            get { return mRecordItems; }
        }

        public bool HasRecordItems
        {
            get
            {
                // Stays false until the first update event fills the list, because the constructor
                // starts with an empty collection.
                return (mRecordItems.Count > 0);
            }
        }

        public DatalogStateTreeViewModel(GenericDatalogInterface datalog)
        {
            this.mDatalogInterface = datalog;
            this.mRecordItems = new ObservableCollection<DatalogRecordItemDescriptionTreeViewModel>();
            // Success and failure of each operation share one handler, so the bound properties
            // refresh whether or not the operation worked.
            this.mDatalogInterface.UpdateComplete += OnDatalogUpdate;
            this.mDatalogInterface.UpdateFailed += OnDatalogUpdate;
            this.mDatalogInterface.UploadComplete += OnDatalogUpload;
            this.mDatalogInterface.UploadFailed += OnDatalogUpload;
            this.mIsChecked = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnDatalogUpload(object sender, System.EventArgs e)
        {
            UpdateProperty("DisplayText");
            UpdateProperty("State");   // forces updating of the progress bar
            UpdateProperty("Count");   // forces updating of the progress bar
        }

        private void OnDatalogUpdate(object sender, System.EventArgs e)
        {
            if (mRecordItems.Count != Count)    // means we don't have enough
            {
                // The list is rebuilt wholesale rather than patched. For example, 3 children and a
                // datalog count of 5 clears all 3 and adds 5 new ones in enumeration order. When
                // the counts match, the existing children are kept.
                mRecordItems.Clear();
                foreach (IDatalogItem item in mDatalogInterface.Datalog)
                {
                    mRecordItems.Add(new DatalogRecordItemDescriptionTreeViewModel(item));
                }
                UpdateProperty("RecordItems");   // tells everyone, not just the latest childs
                UpdateProperty("HasRecordItems");
            }

            // These are re-raised on every update because they read straight from the datalog and
            // no cached copy exists to compare against.
            UpdateProperty("RecordCount");
            UpdateProperty("RecordCapacity");
            UpdateProperty("RecordMaxCapacity");
            UpdateProperty("State");
            UpdateProperty("Endianness");
            UpdateProperty("FillBehavior");
            UpdateProperty("DisplayText");
        }

        private void UpdateProperty(string propertyName)
        {
            // Skipped when nothing is subscribed, so raising names before any binding attaches
            // does nothing.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
