using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Commands;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// The Overview tab: each new RTCDC cycle and knock window event that the Aux module reports is copied into a
    /// record, which goes to the overview's recorder.
    /// </summary>
    public sealed class OverviewViewModel : UserViewChartsViewModel
    {
        #region Private Variables
        private LECMAuxCANConnectionViewModel mAux;
        private RTCDCDataRecorderViewModel mRTCDCRecorder;
        private KnockDataRecorderViewModel mKnockRecorder;

        // The data items whose change marks a new cycle and a new knock window event, and their last values.
        private UInt32DataItemModel mCycleNumber;
        private UInt32DataItemModel mKnockWindowEventNumber;
        private uint? mLastCycleNumber;
        private uint? mLastKnockWindowEventNumber;

        private ICommand mSetCombustionMetricConditionalCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Sets the module's RTCDC combustion metric conditional (parameter RTCDCCombustionMetricConditional).
        /// </summary>
        public ICommand SetCombustionMetricConditionalCommand => mSetCombustionMetricConditionalCommand;
        #endregion Commands

        #region Accessors
        public RTCDCDataRecorderViewModel RTCDCRecorder => mRTCDCRecorder;

        public KnockDataRecorderViewModel KnockRecorder => mKnockRecorder;

        public IEnumerable<RTCDCCombustionMetricConditional> CombustionMetricConditionals => Enum.GetValues(typeof(RTCDCCombustionMetricConditional)).Cast<RTCDCCombustionMetricConditional>();
        #endregion Accessors

        #region Constructors
        public OverviewViewModel(LECMAuxCANConnectionViewModel aux, AppCacheManagerViewModel appCacheManager)
        {
            mAux = aux;
            mRTCDCRecorder = new RTCDCDataRecorderViewModel();
            mKnockRecorder = new KnockDataRecorderViewModel();
            mSetCombustionMetricConditionalCommand = new RelayCommand(ExecuteSetCombustionMetricConditional, CanExecuteSetCombustionMetricConditional);

            mAux.DataInterfaceChanged += OnAuxDataInterfaceChanged;
            OnAuxDataInterfaceChanged(this, EventArgs.Empty);
        }
        #endregion Constructors

        #region EventHandlers
        /// <summary>
        /// Initializing a data interface (a device was selected) replaces its data items, so the handlers move to the
        /// new ones.
        /// </summary>
        private void OnAuxDataInterfaceChanged(object sender, EventArgs e)
        {
            if (mCycleNumber != null)
            {
                mCycleNumber.PropertyChanged -= OnCycleNumberPropertyChanged;
            }
            mCycleNumber = mAux.RTCDCDataInterface.Model.CycleNumber;
            if (mCycleNumber != null)
            {
                mCycleNumber.PropertyChanged += OnCycleNumberPropertyChanged;
            }

            if (mKnockWindowEventNumber != null)
            {
                mKnockWindowEventNumber.PropertyChanged -= OnKnockWindowEventNumberPropertyChanged;
            }
            mKnockWindowEventNumber = mAux.KnockDataInterface.Model.KnockWindowEventNumber;
            if (mKnockWindowEventNumber != null)
            {
                mKnockWindowEventNumber.PropertyChanged += OnKnockWindowEventNumberPropertyChanged;
            }
        }

        /// <summary>
        /// A data item announces IsDataValid after its Value on every read from the module (BackgroundViewModel), so a
        /// read cycle number that differs from the last one marks a new cycle; the data it reads were read before it.
        /// Reads made while an interface is being validated (before its vectors are derived) are not records.
        /// </summary>
        private void OnCycleNumberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UInt32DataItemModel cycleNumber = (UInt32DataItemModel)sender;
            if (e.PropertyName != nameof(IDataItem.IsDataValid) || !cycleNumber.IsDataValid || (uint)cycleNumber.Value == mLastCycleNumber ||
                mAux.RTCDCDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.EncoderDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available)
            {
                return;
            }
            mLastCycleNumber = (uint)cycleNumber.Value;

            RTCDCDataRecord record = new RTCDCDataRecord((int)mAux.RTCDCDataInterface.Model.CylinderSelect.Value);
            if (record.CopyDataFromInterface(mAux.Model))
            {
                mRTCDCRecorder.Append(record);
            }
        }

        /// <summary>
        /// As for the cycle number: a new knock window event number marks a new knock record.
        /// </summary>
        private void OnKnockWindowEventNumberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UInt32DataItemModel eventNumber = (UInt32DataItemModel)sender;
            if (e.PropertyName != nameof(IDataItem.IsDataValid) || !eventNumber.IsDataValid || (uint)eventNumber.Value == mLastKnockWindowEventNumber ||
                mAux.KnockDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.EncoderDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.KnockReferenceDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available ||
                mAux.KnockConfigurationDataInterface.DataInterfaceStatus != DataInterfaceStatus.Available)
            {
                return;
            }
            mLastKnockWindowEventNumber = (uint)eventNumber.Value;

            KnockDataRecord record = new KnockDataRecord((KnockWindowSelect)(int)mAux.KnockDataInterface.Model.KnockWindowSelect.Value,
                (KnockWindowSelect)(int)mAux.KnockReferenceDataInterface.Model.KnockReferenceWindowSelect.Value);
            if (record.CopyDataFromInterfaces(mAux.Model))
            {
                mKnockRecorder.Append(record);
            }
        }
        #endregion EventHandlers

        #region Command Methods
        private bool CanExecuteSetCombustionMetricConditional(object parameter)
        {
            return (parameter is RTCDCCombustionMetricConditional) && mAux.RTCDCDataInterface.DataInterfaceStatus == DataInterfaceStatus.Available;
        }

        private void ExecuteSetCombustionMetricConditional(object parameter)
        {
            mAux.Connection.Download(new[] { mAux.RTCDCDataInterface.Model.CombustionMetricConditonal.Variable },
                new IConvertible[] { (byte)(RTCDCCombustionMetricConditional)parameter });
        }
        #endregion Command Methods
    }
}
