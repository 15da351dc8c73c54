/*
 * Wraps an LECMDataInterface for UI binding by tracking an availability status and an error text,
 * and by raising PropertyChanged and its own events when they change. ValidateDataInterface is the
 * entry point. When the interface is initialized, it sets the status to Updating and runs Update,
 * which uploads every data item's variable through the connection's XCP master again and again. It
 * stops when all uploads succeed and every item reports valid data, when the token is cancelled,
 * or when an exception occurs. A subclass may supply a finalizer that can still turn success into
 * failure. The reset command clears the interface data and sets the status back to NotAvailable.
 */
using MotoSim.Common.Commands;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MotoSim.Core.XCP.Interfaces;

namespace BelvoRo.Core.ViewModels
{
    public abstract class LECMDataInterfaceViewModel : INotifyPropertyChanged
    {
        #region Private/Protected Fields
        private LECMDataInterface mDataInterface;
        private DataInterfaceStatus mDataInterfaceStatus;
        private FinalizeDataInterfaceDelegate mFinalizeDataInterface;
        private ICommand mResetDataCommand;
        private string mStatusError;
        #endregion

        #region Events
        public event EventHandler<EventArgs> DataInterfaceStatusChanged;
        public event EventHandler<EventArgs> InterfaceChanged;
        #endregion

        #region Properties
        public ICommand ResetDataCommand { get { return mResetDataCommand; } }

        public DataInterfaceStatus DataInterfaceStatus
        {
            get { return mDataInterfaceStatus; }
            protected set
            {
                mDataInterfaceStatus = value;
                // DataInterfaceStatusChanged fires before PropertyChanged, and both fire on every
                // assignment, even when the value is unchanged.
                if (DataInterfaceStatusChanged != null) { DataInterfaceStatusChanged(this, EventArgs.Empty); }
                UpdateProperty(nameof(DataInterfaceStatus));
            }
        }

        /// <summary>
        /// Returning false with an error message makes Update throw that message, which is then
        /// reported as "Fatal Error: " plus the message.
        /// </summary>
        public delegate bool FinalizeDataInterfaceDelegate(out string error);

        public string StatusError
        {
            get { return mStatusError; }
            private set
            {
                mStatusError = value;
                UpdateProperty(nameof(StatusError));
            }
        }

        /// <summary>
        /// Write-only; while it is null, Update succeeds as soon as all items hold valid data.
        /// </summary>
        protected FinalizeDataInterfaceDelegate DataInterfaceFinalizer { set { mFinalizeDataInterface = value; UpdateProperty(nameof(DataInterfaceFinalizer)); } }

        public abstract string Name { get; }
        #endregion

        public LECMDataInterfaceViewModel(LECMDataInterface dataInterface)
        {
            mDataInterface = dataInterface;
            // Change notifications from the wrapped interface reach listeners through
            // OnDataInterfaceChanged, with this view model as the sender.
            mDataInterface.InterfaceChanged += OnDataInterfaceChanged;
            mResetDataCommand = new RelayCommand(ExecuteResetData, CanExecuteResetData);
        }

        public async Task<bool> ValidateDataInterface(CancellationToken cancelToken)
        {
            if (mDataInterface.IsInitialized)
            {
                DataInterfaceStatus = DataInterfaceStatus.Updating;
                bool matConnectivity = await Update(cancelToken);
                if (matConnectivity)
                {
                    DataInterfaceStatus = DataInterfaceStatus.Available;
                    // Clears any upload-failure text left by earlier failed passes of the retry
                    // loop.
                    StatusError = string.Empty;
                }
                else
                {
                    // StatusError keeps whatever Update last wrote: upload failures, a fatal
                    // error, or nothing if the token was cancelled before any failure.
                    DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                }
                return matConnectivity;
            }
            else
            {
                // No upload is attempted; the error comes from the interface's own initialization.
                StatusError = mDataInterface.InitializationError;
                DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
                return false;
            }
        }

        protected void OnDataInterfaceChanged(object sender, EventArgs e)
        {
            if (InterfaceChanged != null) { InterfaceChanged(this, e); }
        }

        #region Private/Protected Methods
        protected bool CanExecuteResetData(object parameter)
        {
            return true;
        }

        protected void ExecuteResetData(object parameter)
        {
            mDataInterface.ResetData();
            DataInterfaceStatus = DataInterfaceStatus.NotAvailable;
            StatusError = string.Empty;
        }

        private async Task<bool> Update(CancellationToken cancelToken)
        {
            try
            {
                StringBuilder errorStringBuilder = new StringBuilder();
                IXCPMaster xcpMaster = mDataInterface.Connection.XCPMaster;
                // Results are matched to items by index, so the results must come back in the same
                // order as the variables passed to Upload.
                IEnumerable<Interfaces.IDataItem> uploadItems = mDataInterface.GetDataItems();
                // Each pass uploads all items again; the loop only ends by returning true,
                // throwing, or cancellation.
                while (!cancelToken.IsCancellationRequested)
                {
                    IEnumerable<XCPUploadResult> uploadResults = await xcpMaster.Upload(uploadItems
                        .Select(x => x.Variable)
                        .ToArray());
                    // A single failed result skips every value update for this pass.
                    if (uploadResults.All(x => !x.HasError))
                    {
                        for (int i = 0; i < uploadItems.Count(); ++i)
                        {
                            var uploadItem = uploadItems.ElementAt(i);
                            if (uploadItem.Variable.MatrixDim.Is1DVector)
                            {
                                // If the result is not an XCPNumericVectorValue, the cast throws
                                // and the catch below treats it as fatal.
                                var value = (XCPNumericVectorValue)uploadResults.ElementAt(i).Value;
                                uploadItem.UpdateValue(value);
                            }
                            else if (uploadItem.Variable.MatrixDim.IsScalar)
                            {
                                uploadItem.UpdateValue(uploadResults.ElementAt(i).Value);
                            }
                            else
                            {
                                throw new Exception($"DataItem {uploadItem.Name} has unsupported dimensions of {uploadItem.Variable.MatrixDim}.");
                            }

                        }
                        // If any item is still invalid, the loop simply repeats without changing
                        // StatusError.
                        if (uploadItems.All(x => x.IsDataValid))
                        {
                            if (mFinalizeDataInterface == null || mFinalizeDataInterface(out string err))
                            {
                                return true;
                            }
                            else
                            {
                                throw new Exception(err);
                            }
                        }
                    }
                    else
                    {
                        // Example: if two of three uploads fail, the text is the header line
                        // followed by two "Name --> error" lines.
                        errorStringBuilder.Clear();
                        errorStringBuilder.AppendLine("Data Upload Failure(s):");
                        for (int i = 0; i < uploadResults.Count(); ++i)
                        {
                            if (uploadResults.ElementAt(i).HasError)
                            {
                                errorStringBuilder.AppendLine(uploadItems.ElementAt(i).Name + " --> " + uploadResults.ElementAt(i).Error);
                            }
                        }
                        StatusError = errorStringBuilder.ToString();
                    }
                }
                // Reached only after cancellation is requested.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including an unsupported dimension or a finalizer failure,
                // discards the partially updated data.
                mDataInterface.ResetData();
                StatusError = "Fatal Error: " + ex.Message;
                return false;
            }
        }
        #endregion

        #region Event Implementing Methods
        public event PropertyChangedEventHandler PropertyChanged;

        protected void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        #endregion
    }
}
