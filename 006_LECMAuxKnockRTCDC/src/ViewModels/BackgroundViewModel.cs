using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using MotoSim.Core.XCP.MasterController;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// Keeps the Aux module's data current while the connection is Online: the data items that change in real time
    /// (update type Dynamic) of every available data interface are read again from the module, over and over.
    /// </summary>
    public sealed class BackgroundViewModel
    {
        #region Constants
        private const int UPDATE_PERIOD_MS = 100;
        #endregion Constants

        #region Private Variables
        private LECMAuxCANConnectionViewModel mAux;
        private Timer mUpdateTimer;
        private int mIsUpdating;
        #endregion Private Variables

        #region Constructors
        public BackgroundViewModel(LECMAuxCANConnectionViewModel aux)
        {
            mAux = aux;
            mUpdateTimer = new Timer(OnUpdateTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
            mAux.StateChanged += OnAuxStateChanged;
        }
        #endregion Constructors

        #region EventHandlers
        private void OnAuxStateChanged(object sender, EventArgs e)
        {
            if (mAux.State == LECMConnectionState.Online)
            {
                mUpdateTimer.Change(0, UPDATE_PERIOD_MS);
            }
            else
            {
                mUpdateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private async void OnUpdateTimerElapsed(object state)
        {
            // A tick that comes while the previous read is still running is skipped.
            if (Interlocked.Exchange(ref mIsUpdating, 1) == 1)
            {
                return;
            }
            try
            {
                await UpdateDynamicDataItems();
            }
            finally
            {
                Interlocked.Exchange(ref mIsUpdating, 0);
            }
        }
        #endregion EventHandlers

        #region Private Methods
        /// <summary>
        /// The interfaces in the order they are validated, but the knock configuration and reference window before the
        /// knock window; each one's data items are read in declaration order. So whoever watches a cycle or event
        /// number (OverviewViewModel) sees it after the data it numbers.
        /// </summary>
        private IEnumerable<KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>> GetDataInterfaces()
        {
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.OSDataInterface, mAux.OSDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.EngineConfigurationDataInterface, mAux.EngineConfigurationDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.EncoderDataInterface, mAux.EncoderDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.RTCDCDataInterface, mAux.RTCDCDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.RTCDCDemoDataInterface, mAux.RTCDCDemoDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.KnockConfigurationDataInterface, mAux.KnockConfigurationDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.KnockReferenceDataInterface, mAux.KnockReferenceDataInterface.Model);
            yield return new KeyValuePair<LECMDataInterfaceViewModel, LECMDataInterface>(mAux.KnockDataInterface, mAux.KnockDataInterface.Model);
        }

        /// <summary>
        /// Only interfaces that validated (Available) are read. A value the module fails to return keeps the last one
        /// read; the next tick tries again.
        /// </summary>
        private async Task UpdateDynamicDataItems()
        {
            IDataItem[] dataItems = GetDataInterfaces()
                .Where(x => x.Key.DataInterfaceStatus == DataInterfaceStatus.Available)
                .SelectMany(x => x.Value.GetDataItems())
                .Where(x => x.UpdateType == DataItemValueUpdateType.Dynamic)
                .ToArray();
            XCPUploadResult[] uploadResults = (await mAux.Connection.Upload(dataItems.Select(x => x.Variable).ToArray())).ToArray();

            for (int i = 0; i < dataItems.Length; ++i)
            {
                if (!uploadResults[i].HasError)
                {
                    dataItems[i].UpdateValue(uploadResults[i].Value);
                }
            }
        }
        #endregion Private Methods
    }
}
