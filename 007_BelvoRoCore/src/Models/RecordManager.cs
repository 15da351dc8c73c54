/*
 * Coordinates three data recorders. It tracks whether each one may be started, stopped, cleared or
 * exported, and it builds the .mat file names they are exported under. Each recorder's
 * PropertyChanged event goes to UpdateRecorderStates, which recomputes that recorder's four
 * permission flags from its State and Count and raises this object's own PropertyChanged for each
 * flag. Any change to the export directory, base name or naming options reruns UpdateFileNames,
 * which rebuilds the name templates with <Timestamp> and <AutoIncrement> placeholders.
 * ExportAllRecorders fills those placeholders on a background task, scanning the export directory
 * for the next number. GetSettings and Restore carry the naming options through UserSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Interfaces;

using MotoSim.Common.Settings;

namespace BelvoRo.Core.Models
{
    public sealed class RecordManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Format that replaces &lt;Timestamp&gt;. Because hh is a 12-hour clock, tt appends the
        /// AM/PM designator so morning and afternoon exports stay distinct; for example, 2:05:09 PM
        /// yields "02-05-09-PM" after the date.
        /// </summary>
        private static string TimestampFormat = "yyyy-MM-dd_hh-mm-ss-tt";
        /// <summary>
        /// Appended to every name template and used as the search pattern when existing exports are
        /// counted. GetNextFileNumber also writes ".mat" literally in its regex, so the two must
        /// change together.
        /// </summary>
        private static string FileExtension = ".mat";

        /// <summary>
        /// Passed to each recorder's ExportToMatFile; this class makes no other use of it.
        /// </summary>
        private ILECMConnection mLECMConnection = null;
        private IDataRecorder mRTCDCRecorder = null;
        private IDataRecorder mKnockRecorder = null;
        private IDataRecorder mMonitorRecorder = null;
        /// <summary>
        /// Permission flags, four per recorder, written only through their private setters from
        /// UpdateRecorderStates.
        /// </summary>
        private bool mCanExportRTCDCRecorder = false;
        private bool mCanExportKnockRecorder = false;
        private bool mCanExportMonitorRecorder = false;
        private bool mCanClearRTCDCRecorder = false;
        private bool mCanClearKnockRecorder = false;
        private bool mCanClearMonitorRecorder = false;
        private bool mCanStartRTCDCRecorder = false;
        private bool mCanStartKnockRecorder = false;
        private bool mCanStartMonitorRecorder = false;
        private bool mCanStopRTCDCRecorder = false;
        private bool mCanStopKnockRecorder = false;
        private bool mCanStopMonitorRecorder = false;
        /// <summary>
        /// Naming options; changing either one through its property rebuilds all three name
        /// templates.
        /// </summary>
        private bool mAutoIncrementFileName = false;
        private bool mIncludeTimestampInFileName = false;
        private string mExportDirectory = null;
        private string mBaseFileName = null;
        /// <summary>
        /// Name templates rather than final names: they may still hold the &lt;Timestamp&gt; and
        /// &lt;AutoIncrement&gt; placeholders.
        /// </summary>
        private string mRTCDCRecorderFileName = null;
        private string mKnockRecorderFileName = null;
        private string mMonitorRecorderFileName = null;

        /// <summary>
        /// Each permission setter raises PropertyChanged even when the value is unchanged, so one
        /// recorder event produces four notifications for that recorder.
        /// </summary>
        public bool CanExportRTCDCRecorder
        {
            get { return mCanExportRTCDCRecorder; }
            private set { mCanExportRTCDCRecorder = value; UpdateProperty("CanExportRTCDCRecorder"); }
        }

        public bool CanExportKnockRecorder
        {
            get { return mCanExportKnockRecorder; }
            private set { mCanExportKnockRecorder = value; UpdateProperty("CanExportKnockRecorder"); }
        }

        public bool CanExportMonitorRecorder
        {
            get { return mCanExportMonitorRecorder; }
            private set { mCanExportMonitorRecorder = value; UpdateProperty("CanExportMonitorRecorder"); }
        }

        public bool CanClearRTCDCRecorder
        {
            get { return mCanClearRTCDCRecorder; }
            private set { mCanClearRTCDCRecorder = value; UpdateProperty("CanClearRTCDCRecorder"); }
        }

        public bool CanClearKnockRecorder
        {
            get { return mCanClearKnockRecorder; }
            private set { mCanClearKnockRecorder = value; UpdateProperty("CanClearKnockRecorder"); }
        }

        public bool CanClearMonitorRecorder
        {
            get { return mCanClearMonitorRecorder; }
            private set { mCanClearMonitorRecorder = value; UpdateProperty("CanClearMonitorRecorder"); }
        }

        public bool CanStartRTCDCRecorder
        {
            get { return mCanStartRTCDCRecorder; }
            private set { mCanStartRTCDCRecorder = value; UpdateProperty("CanStartRTCDCRecorder"); }
        }

        public bool CanStartKnockRecorder
        {
            get { return mCanStartKnockRecorder; }
            private set { mCanStartKnockRecorder = value; UpdateProperty("CanStartKnockRecorder"); }
        }

        public bool CanStartMonitorRecorder
        {
            get { return mCanStartMonitorRecorder; }
            private set { mCanStartMonitorRecorder = value; UpdateProperty("CanStartMonitorRecorder"); }
        }

        public bool CanStopRTCDCRecorder
        {
            get { return mCanStopRTCDCRecorder; }
            private set { mCanStopRTCDCRecorder = value; UpdateProperty("CanStopRTCDCRecorder"); }
        }

        public bool CanStopKnockRecorder
        {
            get { return mCanStopKnockRecorder; }
            private set { mCanStopKnockRecorder = value; UpdateProperty("CanStopKnockRecorder"); }
        }

        public bool CanStopMonitorRecorder
        {
            get { return mCanStopMonitorRecorder; }
            private set { mCanStopMonitorRecorder = value; UpdateProperty("CanStopMonitorRecorder"); }
        }

        /// <summary>
        /// Toggling adds or removes the &lt;AutoIncrement&gt; placeholder in all three templates
        /// before this property's change is announced.
        /// </summary>
        public bool AutoIncrementFileName
        {
            get { return mAutoIncrementFileName; }
            set
            {
                mAutoIncrementFileName = value; UpdateFileNames();
                UpdateProperty("AutoIncrementFileName");
            }
        }

        public bool IncludeTimestampInFileName
        {

            get { return mIncludeTimestampInFileName; }
            set { mIncludeTimestampInFileName = value; UpdateFileNames(); UpdateProperty("IncludeTimestampInFileName"); }
        }

        /// <summary>
        /// The setter raises no notification itself; UpdateFileNames does. A value that is empty or
        /// names a missing folder is replaced there by the user's Personal folder.
        /// </summary>
        public string ExportDirectory
        {
            get { return mExportDirectory; }
            set
            {
                mExportDirectory = value; UpdateFileNames();
            }
        }

        public string BaseFileName
        {
            get { return mBaseFileName; }
            set { mBaseFileName = value; UpdateFileNames(); }
        }

        /// <summary>
        /// Template that ExportAllRecorders fills in for the RTCDC export.
        /// </summary>
        public string RTCDCRecorderFileName
        {
            get { return mRTCDCRecorderFileName; }
            private set { mRTCDCRecorderFileName = value; UpdateFileNames(); }
        }

        public string KnockRecorderFileName
        {
            get { return mKnockRecorderFileName; }
            private set { mKnockRecorderFileName = value; UpdateFileNames(); }
        }

        public string MonitorRecorderFileName
        {
            get { return mMonitorRecorderFileName; }
            private set { mMonitorRecorderFileName = value; UpdateFileNames(); }
        }

        /// <summary>
        /// All three recorders must be non-null, because their events are subscribed immediately.
        /// File names and flags are computed here from the recorders' current states, so bindings
        /// start correct before any recorder raises an event.
        /// </summary>
        public RecordManager(ILECMConnection connection, IDataRecorder rtcdcRecorder, IDataRecorder knockRecorder, IDataRecorder monitorRecorder)
        {
            mLECMConnection = connection;

            mRTCDCRecorder = rtcdcRecorder;
            mRTCDCRecorder.PropertyChanged += OnRecorderPropertyChanged;

            mKnockRecorder = knockRecorder;
            mKnockRecorder.PropertyChanged += OnRecorderPropertyChanged;

            mMonitorRecorder = monitorRecorder;
            mMonitorRecorder.PropertyChanged += OnRecorderPropertyChanged;

            UpdateFileNames();
            UpdateRecorderStates(mRTCDCRecorder);
            UpdateRecorderStates(mKnockRecorder);
            UpdateRecorderStates(mMonitorRecorder);
        }

        /// <summary>
        /// A change to any recorder property, not only State, triggers a recompute. A sender that
        /// is not one of the three recorders falls through every branch and changes nothing.
        /// </summary>
        private void OnRecorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateRecorderStates(sender as IDataRecorder);
        }

        /// <summary>
        /// Recorders are matched by reference. Stopped allows clear and start, plus export when
        /// Count &gt; 0. Suspended allows clear and stop, plus export when it holds data. Any other
        /// state allows only stop.
        /// </summary>
        private void UpdateRecorderStates(IDataRecorder recorder)
        {
            if (recorder == null)
            {
                return;
            }

            if (recorder == mRTCDCRecorder)
            {
                switch (mRTCDCRecorder.State)
                {
                    case DataRecorderState.Stopped:
                        // For example, a stopped recorder with Count 0 can be cleared and started,
                        // but it is left out of ExportAllRecorders.
                        CanExportRTCDCRecorder = mRTCDCRecorder.Count > 0;
                        CanClearRTCDCRecorder = true;
                        CanStartRTCDCRecorder = true;
                        CanStopRTCDCRecorder = false;
                        break;
                    case DataRecorderState.Suspended:
                        CanExportRTCDCRecorder = mRTCDCRecorder.Count > 0;
                        CanClearRTCDCRecorder = true;
                        CanStartRTCDCRecorder = false;
                        CanStopRTCDCRecorder = true;
                        break;
                    // Covers every state other than Stopped and Suspended.
                    default:
                        CanExportRTCDCRecorder = false;
                        CanClearRTCDCRecorder = false;
                        CanStartRTCDCRecorder = false;
                        CanStopRTCDCRecorder = true;
                        break;
                }
            }
            else if (recorder == mKnockRecorder)
            {
                switch (mKnockRecorder.State)
                {
                    case DataRecorderState.Stopped:
                        CanExportKnockRecorder = mKnockRecorder.Count > 0;
                        CanClearKnockRecorder = true;
                        CanStartKnockRecorder = true;
                        CanStopKnockRecorder = false;
                        break;
                    case DataRecorderState.Suspended:
                        CanExportKnockRecorder = mKnockRecorder.Count > 0;
                        CanClearKnockRecorder = true;
                        CanStartKnockRecorder = false;
                        CanStopKnockRecorder = true;
                        break;
                    default:
                        CanExportKnockRecorder = false;
                        CanClearKnockRecorder = false;
                        CanStartKnockRecorder = false;
                        CanStopKnockRecorder = true;
                        break;
                }
            }
            else if (recorder == mMonitorRecorder)
            {
                switch (mMonitorRecorder.State)
                {
                    case DataRecorderState.Stopped:
                        CanExportMonitorRecorder = mMonitorRecorder.Count > 0;
                        CanClearMonitorRecorder = true;
                        CanStartMonitorRecorder = true;
                        CanStopMonitorRecorder = false;
                        break;
                    case DataRecorderState.Suspended:
                        CanExportMonitorRecorder = mMonitorRecorder.Count > 0;
                        CanClearMonitorRecorder = true;
                        CanStartMonitorRecorder = false;
                        CanStopMonitorRecorder = true;
                        break;
                    default:
                        CanExportMonitorRecorder = false;
                        CanClearMonitorRecorder = false;
                        CanStartMonitorRecorder = false;
                        CanStopMonitorRecorder = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Worked example: with BaseFileName "Run" and both options on, the RTCDC template becomes
        /// "Run_RTCDC_&lt;Timestamp&gt;_&lt;AutoIncrement&gt;.mat", and the Knock and Monitor
        /// templates follow the same pattern.
        /// </summary>
        private void UpdateFileNames()
        {
            // Reads through the property but writes the field, so the Personal-folder fallback
            // does not re-enter this method.
            if (string.IsNullOrEmpty(ExportDirectory) || !Directory.Exists(ExportDirectory))
            {
                mExportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // string.Format renders a null BaseFileName as empty, giving "_RTCDC".
            mRTCDCRecorderFileName = string.Format("{0}_RTCDC", BaseFileName);
            mKnockRecorderFileName = string.Format("{0}_Knock", BaseFileName);
            mMonitorRecorderFileName = string.Format("{0}_Monitor", BaseFileName);

            if (IncludeTimestampInFileName)
            {
                mRTCDCRecorderFileName += "_<Timestamp>";
                mKnockRecorderFileName += "_<Timestamp>";
                mMonitorRecorderFileName += "_<Timestamp>";
            }

            // The counter is appended after the timestamp so that it forms the trailing digits
            // that GetNextFileNumber parses.
            if (AutoIncrementFileName)
            {
                mRTCDCRecorderFileName += "_<AutoIncrement>";
                mKnockRecorderFileName += "_<AutoIncrement>";
                mMonitorRecorderFileName += "_<AutoIncrement>";
            }

            mRTCDCRecorderFileName += RecordManager.FileExtension;
            mKnockRecorderFileName += RecordManager.FileExtension;
            mMonitorRecorderFileName += RecordManager.FileExtension;

            // The BaseFileName and ExportDirectory setters rely on these notifications, since they
            // raise none themselves.
            UpdateProperty("BaseFileName");
            UpdateProperty("ExportDirectory");
            UpdateProperty("RTCDCRecorderFileName");
            UpdateProperty("KnockRecorderFileName");
            UpdateProperty("MonitorRecorderFileName");
        }

        /// <summary>
        /// Rejects null, blank, or any name containing a character that
        /// Path.GetInvalidFileNameChars lists; only Restore uses it.
        /// </summary>
        private bool IsValidFileName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            if (Path.GetInvalidFileNameChars().Any(x => name.Contains(x)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one more than the highest counter among existing exports of this type, or 0 when
        /// none match. For example, Run_RTCDC_001.mat and Run_RTCDC_004.mat give 5.
        /// </summary>
        private int GetNextFileNumber(string exportType)
        {
            string baseName = Regex.Escape(BaseFileName ?? string.Empty);
            // This filter is not anchored, so it also admits names with text before the base name;
            // such names fail the anchored split below and count as 0.
            string format = string.Format(@"{0}_{1}(.*)(\d+)\.mat", baseName, exportType);
            IEnumerable<int> matches = Directory.GetFiles(ExportDirectory, "*" + RecordManager.FileExtension)
                .Where(x => Regex.IsMatch(Path.GetFileName(x), format))
                .Select(x => 
                    {
                        int i = 0;
                        // Regex.Split keeps captured groups. For "Run_RTCDC_007", the pieces are
                        // "", "", "007", "". After empty pieces are dropped, the last piece is the
                        // trailing digit run. The lazy first group stops where digits run to the
                        // end, so timestamp digits are skipped. If parsing fails, i stays 0.
                        int.TryParse(Regex.Split(Path.GetFileNameWithoutExtension(x), string.Format(@"^{0}_{1}(.*?)(\d+)$", baseName, exportType)).Where(y => !string.IsNullOrEmpty(y)).LastOrDefault(), out i);
                        return i;
                        });
            // The query is lazy, so Count and Max each enumerate the directory listing.
            if (matches.Count() > 0)
            {
                return matches.Max() + 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Recorders whose flag forbids clearing, such as those still recording, are left
        /// untouched.
        /// </summary>
        public void ClearAllRecorders()
        {
            if (CanClearRTCDCRecorder)
            {
                mRTCDCRecorder.Reset();
            }
            if (CanClearKnockRecorder)
            {
                mKnockRecorder.Reset();
            }
            if (CanClearMonitorRecorder)
            {
                mMonitorRecorder.Reset();
            }
        }

        /// <summary>
        /// Runs on a thread-pool task and yields the file names written, without the directory. An
        /// exception from any export faults the task; files already written stay on disk.
        /// </summary>
        public Task<IEnumerable<string>> ExportAllRecorders()
        {
            return Task.Factory.StartNew<IEnumerable<string>>(() =>
                {
                    string filePath = null;
                    List<string> filesCreated = new List<string>();

                    // Taken once, so all three files written in one call share the same timestamp.
                    DateTime timestamp = DateTime.Now;

                    if (CanExportRTCDCRecorder)
                    {
                        // If the timestamp option is off, the template has no placeholder and
                        // Replace leaves it unchanged.
                        filePath = RTCDCRecorderFileName.Replace("<Timestamp>", timestamp.ToString(RecordManager.TimestampFormat));
                        if (AutoIncrementFileName)
                        {
                            // The counter is computed separately for each recorder type and padded
                            // to three digits, e.g. 5 becomes "005"; values of 1000 or more simply
                            // grow wider.
                            filePath = filePath.Replace("<AutoIncrement>", GetNextFileNumber("RTCDC").ToString("000"));
                        }

                        // The full path is passed to the recorder, but only the name is added to
                        // the result.
                        mRTCDCRecorder.ExportToMatFile(Path.Combine(ExportDirectory, filePath), mLECMConnection);
                        filesCreated.Add(filePath);
                    }

                    if (CanExportKnockRecorder)
                    {
                        filePath = KnockRecorderFileName.Replace("<Timestamp>", timestamp.ToString(RecordManager.TimestampFormat));
                        if (AutoIncrementFileName)
                        {
                            filePath = filePath.Replace("<AutoIncrement>", GetNextFileNumber("Knock").ToString("000"));
                        }

                        mKnockRecorder.ExportToMatFile(Path.Combine(ExportDirectory, filePath), mLECMConnection);
                        filesCreated.Add(filePath);
                    }

                    if (CanExportMonitorRecorder)
                    {
                        filePath = MonitorRecorderFileName.Replace("<Timestamp>", timestamp.ToString(RecordManager.TimestampFormat));
                        if (AutoIncrementFileName)
                        {
                            filePath = filePath.Replace("<AutoIncrement>", GetNextFileNumber("Monitor").ToString("000"));
                        }

                        mMonitorRecorder.ExportToMatFile(Path.Combine(ExportDirectory, filePath), mLECMConnection);
                        filesCreated.Add(filePath);
                    }

                    // The list is empty when no recorder was exportable.
                    return filesCreated;
                });
        }

        /// <summary>
        /// Only sets the recorders' recording switch. The permission flags change only if a
        /// recorder then raises PropertyChanged.
        /// </summary>
        public void StopAllRecorders()
        {
            mRTCDCRecorder.IsRecordingEnabled = false;
            mKnockRecorder.IsRecordingEnabled = false;
            mMonitorRecorder.IsRecordingEnabled = false;
        }

        /// <summary>
        /// Sets every recorder's switch regardless of the CanStart flags.
        /// </summary>
        public void StartAllRecorders()
        {
            mRTCDCRecorder.IsRecordingEnabled = true;
            mKnockRecorder.IsRecordingEnabled = true;
            mMonitorRecorder.IsRecordingEnabled = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Captures the four naming settings under the same keys that Restore reads.
        /// </summary>
        public UserSettings GetSettings()
        {
            UserSettings settings = new UserSettings();
            settings.Write("AutoIncrementFileName", AutoIncrementFileName);
            settings.Write("IncludeTimestampInFileName", IncludeTimestampInFileName);
            settings.Write("BaseFileName", BaseFileName);
            settings.Write("ExportDirectory", ExportDirectory);
            return settings;
        }

        /// <summary>
        /// Each key is applied only if present with the expected type. Each accepted value goes
        /// through its property setter, which rebuilds the file names every time.
        /// </summary>
        public void Restore(UserSettings settings)
        {
            if (settings.Exists("AutoIncrementFileName") && (settings.GetItemType("AutoIncrementFileName") == typeof(bool)))
            {
                AutoIncrementFileName = settings.ReadBoolean("AutoIncrementFileName");
            }
            if (settings.Exists("IncludeTimestampInFileName") && (settings.GetItemType("IncludeTimestampInFileName") == typeof(bool)))
            {
                IncludeTimestampInFileName = settings.ReadBoolean("IncludeTimestampInFileName");
            }
            // A base name with invalid file-name characters, or a blank one, is ignored and the
            // current name kept.
            if (settings.Exists("BaseFileName") && (settings.GetItemType("BaseFileName") == typeof(string)) && (IsValidFileName(settings.ReadString("BaseFileName"))))
            {
                BaseFileName = settings.ReadString("BaseFileName");
            }
            // A directory is restored only if it still exists. Otherwise the current one stays,
            // and UpdateFileNames would replace a missing one with the Personal folder anyway.
            if (settings.Exists("ExportDirectory") && (settings.GetItemType("ExportDirectory") == typeof(string)) && !string.IsNullOrWhiteSpace(settings.ReadString("ExportDirectory"))&& Directory.Exists(settings.ReadString("ExportDirectory")))
            {
                ExportDirectory = settings.ReadString("ExportDirectory");
            }
        }
    }
}
