using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Commands;
using MotoSim.Core.XCP.MasterController;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// The Demo Mode tab: plays the cycles of a record file to the Aux module through its RTCDC demo data interface.
    /// Each cycle's cylinder pressure, with noise added between the noise start and stop angles, is written as the
    /// module's demo ADC vector, so the module computes its combustion metrics from it as from a real sensor.
    /// </summary>
    public sealed class DemoModeViewModel
    {
        #region Constants
        private const int PLAYBACK_PERIOD_MS = 100;
        #endregion Constants

        #region Private Variables
        private LECMAuxCANConnectionViewModel mAux;
        private UserNotificationListViewModel mUserNotifications;
        private PressureWaveformNoise mNoise;
        private PressureWaveformScaling mScaling;
        private RTCDCDataRecordLog mRecordLog;
        private int mRecordIndex;
        private Timer mPlaybackTimer;
        private int mIsPlaying;
        private ICommand mLoadRecordFromFileCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Loads the record file named by the parameter and plays it; a file that can't be read is reported.
        /// </summary>
        public ICommand LoadRecordFromFileCommand => mLoadRecordFromFileCommand;
        #endregion Commands

        #region Accessors
        /// <summary>
        /// The noise added to the played pressure; MainWindow sets the Noise group's resource, which the group's boxes
        /// edit.
        /// </summary>
        public PressureWaveformNoise Noise
        {
            get { return mNoise; }
            set { mNoise = value; }
        }
        #endregion Accessors

        #region Constructors
        public DemoModeViewModel(LECMAuxCANConnectionViewModel aux, UserNotificationListViewModel userNotifications, AppCacheManagerViewModel appCacheManager)
        {
            mAux = aux;
            mUserNotifications = userNotifications;
            mNoise = new PressureWaveformNoise();
            mScaling = new PressureWaveformScaling();
            mPlaybackTimer = new Timer(OnPlaybackTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
            mLoadRecordFromFileCommand = new RelayCommand(ExecuteLoadRecordFromFile, CanExecuteLoadRecordFromFile);

            mAux.StateChanged += OnAuxStateChanged;
        }
        #endregion Constructors

        #region EventHandlers
        private void OnAuxStateChanged(object sender, EventArgs e)
        {
            UpdatePlayback();
        }

        private async void OnPlaybackTimerElapsed(object state)
        {
            // A tick that comes while the previous cycle is still being written is skipped.
            if (Interlocked.Exchange(ref mIsPlaying, 1) == 1)
            {
                return;
            }
            try
            {
                await PlayNextRecord();
            }
            finally
            {
                Interlocked.Exchange(ref mIsPlaying, 0);
            }
        }
        #endregion EventHandlers

        #region Command Methods
        private bool CanExecuteLoadRecordFromFile(object parameter)
        {
            return !string.IsNullOrEmpty(parameter as string);
        }

        /// <summary>
        /// The file is read off the UI thread; the result is taken on the UI context, as MainWindow takes its loads.
        /// </summary>
        private void ExecuteLoadRecordFromFile(object parameter)
        {
            string recordFile = (string)parameter;

            Task.Run(() => RTCDCDataRecordLog.ReadFromFile(recordFile))
                .ContinueWith((tsk) =>
                {
                    if (tsk.IsFaulted)
                    {
                        mUserNotifications.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Error, "Demo Record Load Error", "Failed to load record file '" + Path.GetFileName(recordFile) + ".'" + "\n" + tsk.Exception.GetBaseException().Message), mUserNotifications.RemoveNotification));
                    }
                    else
                    {
                        mRecordLog = tsk.Result;
                        mRecordIndex = 0;
                        UpdatePlayback();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        #endregion Command Methods

        #region Private Methods
        /// <summary>
        /// A loaded record file plays while the connection is Online with the demo data interface available.
        /// </summary>
        private void UpdatePlayback()
        {
            if (mRecordLog != null && mRecordLog.Count > 0 && mAux.State == LECMConnectionState.Online &&
                mAux.RTCDCDemoDataInterface.DataInterfaceStatus == DataInterfaceStatus.Available)
            {
                mPlaybackTimer.Change(0, PLAYBACK_PERIOD_MS);
            }
            else
            {
                mPlaybackTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Writes the next cycle (after the last one, the first again) as the demo ADC vector, keeps demo mode enabled
        /// and resets its watchdog. The cycle's pressure is taken at the module's demo crank angles.
        /// </summary>
        private async Task PlayNextRecord()
        {
            RTCDCDataRecordLog recordLog = mRecordLog;
            RTCDCDataRecord record = recordLog[mRecordIndex];
            mRecordIndex = (mRecordIndex + 1) % recordLog.Count;

            double[] recordCrankAngle = recordLog.CylinderPressureCrankAngle.ToArray();
            double[] bar = mAux.RTCDCDemoDataInterface.FullCycleCrankAngleVector
                .Select(x => GetPressureAt(recordCrankAngle, record.CylinderPressure, x) + ((x >= mNoise.StartAngle && x <= mNoise.StopAngle) ? mNoise.GetNextNoiseSample() : 0.0))
                .ToArray();
            ushort[] adc = new ushort[bar.Length];
            double[] electrical = new double[bar.Length];
            mScaling.ScaleFromBar(bar, ref adc, ref electrical);

            LECMAuxRTCDCDemoDataInterfaceModel model = mAux.RTCDCDemoDataInterface.Model;
            await mAux.Connection.Download(new[] { model.ADCVector.Variable, model.EnableDemoMode.Variable, model.ResetDemoModeWatchdog.Variable },
                new IConvertible[] { new XCPNumericVectorValue(adc), true, true });
        }

        /// <summary>
        /// The pressure at a crank angle, interpolated linearly between the recorded samples (ascending crank angles,
        /// as many as pressures); outside them, the nearest sample.
        /// </summary>
        private static double GetPressureAt(double[] crankAngle, float[] pressure, double angle)
        {
            int count = Math.Min(crankAngle.Length, pressure.Length);
            int index = Array.BinarySearch(crankAngle, 0, count, angle);
            if (index >= 0)
            {
                return pressure[index];
            }
            index = ~index;
            if (index == 0)
            {
                return pressure[0];
            }
            if (index == count)
            {
                return pressure[index - 1];
            }
            return pressure[index - 1] + (pressure[index] - pressure[index - 1]) * (angle - crankAngle[index - 1]) / (crankAngle[index] - crankAngle[index - 1]);
        }
        #endregion Private Methods
    }
}
