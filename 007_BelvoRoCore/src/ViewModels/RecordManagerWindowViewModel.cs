/*
 * Presents a RecordManager to a WPF window. Its export settings and recorder file names become
 * bindable properties, and commands start, stop, clear and export all recorders. Every
 * PropertyChanged from the manager is raised again under the same name, and then WPF is asked to
 * re-query commands, so buttons follow the manager's Can* flags. Export blocks until the manager's
 * task ends, then fills an info panel (title, text, visibility). The OK command hides the panel,
 * and the explorer command opens the export folder. The constructor uses the manager at once, so
 * it needs a non-null one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MotoSim.Common.Commands;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class RecordManagerWindowViewModel : INotifyPropertyChanged
    {
        //--- Variables ------------------------------------------------------- 
        RecordManager           mRecordManager              = null;

        //--- Public Commands ---
        ICommand                mSetExportDirectoryCommand  = null;
        ICommand                mStartRecordersCommand      = null;
        ICommand                mStopRecordersCommand       = null;
        ICommand                mClearRecordersCommand      = null;
        ICommand                mExportRecordersCommand     = null;
        
        //--- Private Commands ---
        ICommand                mInfoOKCommand              = null;
        ICommand                mInfoOpenExplorerCommand    = null;

        Visibility              mInfoVisibility             = Visibility.Collapsed;
        String                  mInfoTitle                  = String.Empty;
        String                  mInfoText                   = String.Empty;

        #region Commands

        public ICommand SetExportDirectoryCommand
        {
            get
            {
                return mSetExportDirectoryCommand;
            }
        }
        public ICommand StartRecordersCommand
        {
            get
            {
                return mStartRecordersCommand;
            }
        }
        public ICommand StopRecordersCommand
        {
            get
            {
                return mStopRecordersCommand;
            }
        }
        public ICommand ClearRecordersCommand
        {
            get
            {
                return mClearRecordersCommand;
            }
        }
        public ICommand ExportRecordersCommand
        {
            get
            {
                return mExportRecordersCommand;
            }
        }
        public ICommand InfoOKCommand
        {
            get
            {
                return mInfoOKCommand;
            }
        }
        public ICommand InfoOpenExplorerCommand
        {
            get
            {
                return mInfoOpenExplorerCommand;
            }
        }
        #endregion // Commands

        //--------------------------------------------------------------------- 

        #region Constructor

        public RecordManagerWindowViewModel(RecordManager manager)
        {
            // Record Manager
            mRecordManager = manager;
            // The handler passes names through unchanged. So wrapper properties such as
            // ExportDirectory refresh in the UI only because they share the manager's property
            // names.
            mRecordManager.PropertyChanged += OnPropertyChanged;

            // Configure Commands
            mSetExportDirectoryCommand  = new RelayCommand(ExecuteSetExportDirectoryCommand, CanExecuteSetExportDirectoryCommand);
            mStartRecordersCommand      = new RelayCommand(ExecuteStartRecordersCommand, CanExecuteStartRecordersCommand);
            mStopRecordersCommand       = new RelayCommand(ExecuteStopRecordersCommand, CanExecuteStopRecordersCommand);
            mClearRecordersCommand      = new RelayCommand(ExecuteClearRecordersCommand, CanExecuteClearRecordersCommand);
            mExportRecordersCommand     = new RelayCommand(ExecuteExportRecordersCommand, CanExecuteExportRecordersCommand);
            mInfoOKCommand              = new RelayCommand(ExecuteInfoOKCommand, CanExecuteInfoOKCommand);
            mInfoOpenExplorerCommand    = new RelayCommand(ExecuteInfoOpenExplorerCommand, CanExecuteInfoOpenExplorerCommand);

            // Goes through the private setter so the panel starts hidden. No listener can be
            // attached yet during construction, so no notification reaches anyone here.
            InfoVisibility = Visibility.Collapsed;
        }

        #endregion // Constructor

        //--------------------------------------------------------------------- 

        #region Public Properties

        public RecordManager Manager
        {
            get
            {
                return mRecordManager;
            }
        }

        /// <summary>
        /// Like BaseFileName, IncludeTimestampInFileName and AutoIncrementFileName below, this
        /// raises no notification of its own. The binding refreshes only when the manager raises a
        /// PropertyChanged of the same name, which OnPropertyChanged passes on.
        /// </summary>
        public String ExportDirectory
        {
            get
            {
                return mRecordManager.ExportDirectory;
            }
            set
            {
                mRecordManager.ExportDirectory = value;
            }
        }

        public String BaseFileName
        {
            get
            {
                return mRecordManager.BaseFileName;
            }
            set
            {
                mRecordManager.BaseFileName = value;
            }
        }

        public bool IncludeTimestampInFileName
        {
            get
            {
                return mRecordManager.IncludeTimestampInFileName;
            }
            set
            {
                mRecordManager.IncludeTimestampInFileName = value;
            }
        }

        public bool AutoIncrementFileName
        {
            get
            {
                return mRecordManager.AutoIncrementFileName;
            }
            set
            {
                mRecordManager.AutoIncrementFileName = value;
            }
        }

        /// <summary>
        /// Read-only. Changes reach the UI only through the manager's notifications, as with the
        /// two file names that follow.
        /// </summary>
        public String RTCDCRecorderFileName
        {
            get
            {
                return mRecordManager.RTCDCRecorderFileName;
            }
        }

        public String KnockRecorderFileName
        {
            get
            {
                return mRecordManager.KnockRecorderFileName;
            }
        }

        public String MonitorRecorderFileName
        {
            get
            {
                return mRecordManager.MonitorRecorderFileName;
            }
        }

        public Visibility InfoVisibility
        {
            get
            {
                return mInfoVisibility;
            }
            // Private, so the panel is shown only by the export command and hidden only by the OK
            // command.
            private set
            {
                mInfoVisibility = value;
                UpdateProperty("InfoVisibility");
            }
        }

        public String InfoTitle
        {
            get
            {
                return mInfoTitle;
            }
            set
            {
                mInfoTitle = value;
                UpdateProperty("InfoTitle");
            }
        }

        public String InfoText
        {
            get
            {
                return mInfoText;
            }
            set
            {
                mInfoText = value;
                UpdateProperty("InfoText");
            }
        }

        #endregion // Public Properties

        //--------------------------------------------------------------------- 

        #region Event Handlers

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(e.PropertyName);

            // Makes WPF raise RequerySuggested. Commands that listen to it then re-check
            // CanExecute against the manager's new state.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion // Event Handlers  

        //--------------------------------------------------------------------- 
      
        #region Commands

        private void ExecuteInfoOpenExplorerCommand(object parameter)
        {
            // Hands the export directory path to Process.Start. The matching CanExecute only
            // enables this while that folder exists.
            Process.Start(ExportDirectory);
        }
        private bool CanExecuteInfoOpenExplorerCommand(object parameter)
        {
            // A null or empty path disables the command without touching the disk. Otherwise the
            // folder must exist at the moment of each re-query.
            return !String.IsNullOrEmpty(ExportDirectory) && Directory.Exists(ExportDirectory);
        }

        private void ExecuteInfoOKCommand(object parameter)
        {
            InfoVisibility = Visibility.Collapsed;
        }
        private bool CanExecuteInfoOKCommand(object parameter)
        {
            // Always enabled, so the info panel can always be dismissed.
            return true;
        }

        private bool CanExecuteSetExportDirectoryCommand(object parameter)
        {
            return true;
        }
        private void ExecuteSetExportDirectoryCommand(object parameter)
        {
            // A WinForms folder picker that opens at the current export directory. With MyComputer
            // as the root, every drive can be browsed.
            System.Windows.Forms.FolderBrowserDialog safeDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                RootFolder = System.Environment.SpecialFolder.MyComputer,
                SelectedPath = this.ExportDirectory,
                Description = "Set Export Directory"
            };

            // Blocks until the user closes the dialog.
            System.Windows.Forms.DialogResult result = safeDialog.ShowDialog();

            // Cancel leaves the directory unchanged. An OK choice is written to the manager, whose
            // notification refreshes the binding.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.ExportDirectory = safeDialog.SelectedPath;
            }
        }

        private bool CanExecuteExportRecordersCommand(object parameter)
        {
            // Enabled when at least one of the three recorders can export, although the export
            // itself covers all recorders.
            return mRecordManager.CanExportRTCDCRecorder ||
                   mRecordManager.CanExportKnockRecorder ||
                   mRecordManager.CanExportMonitorRecorder;
        }
        private void ExecuteExportRecordersCommand(object parameter)
        {
            Task<IEnumerable<String>> task = mRecordManager.ExportAllRecorders();

            try
            {
                // Waits on the calling thread, which is the UI thread when a button invokes the
                // command, until every recorder has been exported.
                Task.WaitAll(task);
            }
            catch (AggregateException)
            {
                // A failed export is reported through task.IsFaulted below.
            }

            if (task.IsFaulted)
            {
                InfoTitle   = "Export Error";
                // A faulted task carries an AggregateException. Its InnerException gives the first
                // failure, and the null-conditional leaves just "Export Failed: " when there is
                // none.
                InfoText    = "Export Failed: " + task.Exception.InnerException?.Message;
            }
            else
            {
                // The task has finished without fault at this point, so Result returns without
                // blocking.
                IEnumerable<String> outputCsvFilePaths = task.Result;

                // Each path ends with a newline. For example, two files a.csv and b.csv give
                // "a.csv\nb.csv\n", including the trailing newline.
                if (outputCsvFilePaths.Count() > 0)
                {
                    InfoTitle = "Export Successful";
                    String text = String.Empty;
                    foreach (String path in outputCsvFilePaths)
                    {
                        text += path + "\n";
                    }
                    InfoText = text;
                }
                else
                {
                    // The export ran but produced no files.
                    InfoTitle = "Note";
                    InfoText = "Nothing available to export.";
                }
            }

            // Shown after all three outcomes: error, success and nothing to export.
            InfoVisibility = Visibility.Visible;
        }

        private bool CanExecuteClearRecordersCommand(object parameter)
        {
            // Enabled when any one recorder can be cleared.
            return mRecordManager.CanClearRTCDCRecorder ||
                   mRecordManager.CanClearKnockRecorder ||
                   mRecordManager.CanClearMonitorRecorder;
        }
        private void ExecuteClearRecordersCommand(object parameter)
        {
            // Delegates to the manager. The buttons' enabled state updates through the manager's
            // notifications, as for stop and start below.
            mRecordManager.ClearAllRecorders();
        }

        private bool CanExecuteStopRecordersCommand(object parameter)
        {
            return mRecordManager.CanStopRTCDCRecorder ||
                   mRecordManager.CanStopKnockRecorder ||
                   mRecordManager.CanStopMonitorRecorder;
        }
        private void ExecuteStopRecordersCommand(object parameter)
        {
            mRecordManager.StopAllRecorders();
        }

        private bool CanExecuteStartRecordersCommand(object parameter)
        {
            return mRecordManager.CanStartRTCDCRecorder ||
                   mRecordManager.CanStartKnockRecorder ||
                   mRecordManager.CanStartMonitorRecorder;
        }
        private void ExecuteStartRecordersCommand(object parameter)
        {
            mRecordManager.StartAllRecorders();
        }

        #endregion // Commands

        //--------------------------------------------------------------------- 

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(String propertyName)
        {
            // Does nothing when no one has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}
