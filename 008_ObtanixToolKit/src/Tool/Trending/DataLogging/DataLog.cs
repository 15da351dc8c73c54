/*
 * Keeps a set of parameter value logs tied to one sample buffer, which holds samples in memory
 * when no file name is set and in a file otherwise, and tracks the device sessions and polling
 * group that feed them. Activate must run first: it stores the registry and network provider and
 * builds the first real buffer, and only that first build subscribes to network changes and
 * registers the logs. Until a network is known the polling group is a placeholder; GetPollingGroup
 * replaces it on demand with the sample rate and enabled flag carried over. Deactivate undoes all
 * of this and puts the placeholders back. Sample rate, capacity and file name together fix the
 * buffer's sample limit, and WriteHTMLPlotData turns the buffered samples into an HTML table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.UndoRedo;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.DataAccess.Serialization;
using Obtanix.Internal.Utility;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
	/// <summary>
	/// Represents a <see cref="Node"/> implementation that contains <see cref="ParameterValueLog"/> leaves.
	/// The DataLog class also serves as an <see cref="IParameterDocumentUser"/> to manage the actual 
	/// polling sample collection and aggregation. While the ParameterValueLog instances are responsible 
	/// for representing an individual parameter value over time, the DataLog instance is responsible 
	/// for connecting that data series to an instance of a <see cref="Device"/>, 
	/// managing the <see cref="ParameterPollingGroup"/> that collects all the parameter samples, 
	/// and making sure that data does not exceed the supported storage capacity.
	/// 
	/// This class provides all the support for turning logging on and off and ensuring that 
	/// sample capacity limits are not exceeded.
	/// 
    /// Although the implementation generally assumes a single device, the current logging option, 
    /// the logging capacity and logging rate settings will apply regardless of how many different 
    /// Device instances may want to be referenced.
	/// </summary>
	[Serializable]
	public class DataLog : Node, ISerializable, IParameterDocumentUser, IParameterDocumentUserRegistryUser
	{
		#region AllowFileNameChangeDelegate Type

		/// <summary>
		/// The prototype for a single method that will inform the owner whether or not
		/// a file name change is allowed.
		/// </summary>
		/// <param name="dataLog">DataLog requesting the file name change</param>
		/// <param name="newFileName">Name of file on which to save the log</param>
		/// <returns>True if file name change is allowed, false if it is not</returns>
		public delegate Boolean AllowFileNameChangeDelegate(DataLog dataLog, String newFileName);

		#endregion

    	#region LoggingState Type

    	/// <summary>
    	/// Reported through State, which checks for a storage failure first, then whether logging
    	/// is enabled, then whether a file name is set.
    	/// </summary>
    	public enum LoggingState
    	{
    		InMemory, ToFile, NotLogging, Error
    	}

    	#endregion

		/// <summary>
		/// Milliseconds between samples, since the setters compare it with
		/// TimeSpan.TotalMilliseconds.
		/// </summary>
		public const Int32 DefaultSampleRate = 100;

		#region Private Data Members

        /// <summary>
        /// Asked before any non-empty file name is accepted, so it has to be set before FileName is
        /// given a value.
        /// </summary>
        private AllowFileNameChangeDelegate _isFileNameChangeAllowed;
		private ParameterDocumentUserRegistry _parameterDocumentUserRegistry;
		private INetworkProvider _networkProvider;

		/// <summary>
		/// Placeholder polling group, kept until a network is known and GetPollingGroup can create
		/// a real one.
		/// </summary>
		private IParameterPollingGroup _pollingGroup = NullParameterPollingGroup.Singleton;

		//Datalog object that contains all the recorded values
		private ParameterValueLogCollection _parameterValueLogs;

		/// <summary>
		/// Current network, kept so that its DeviceCreated subscription can be moved or removed
		/// later.
		/// </summary>
		private INetwork _network;
		/// <summary>
		/// Sessions that have delivered parameters; ConnectedToDevice is true while this list is
		/// not empty.
		/// </summary>
		private List<ISession> _activeSessions = new List<ISession>();

		/// <summary>
		/// NullDataLogBuffer.Singleton marks a log that has not been activated; Active and
		/// CreateDataLogBuffer both test for it.
		/// </summary>
		private DataLogBuffer _dataLogBuffer;

		private Int32 _sampleRate = DefaultSampleRate;

        // NOTE: System.TimeSpan.MaxValue is a magic number for an unlimited capacity of a file backed datalog
        private TimeSpan _capacity = new TimeSpan(0, 20, 0); //hard coded 20 minutes

        /// <summary>
        /// Backing delegates for the two events, whose add accessors call them right away.
        /// </summary>
        private Action<Boolean> _connectionStatusChanged;
        private Action<LoggingState> _loggingStateChanged;

        private String _name;
        private String _fileName;

        #endregion Private Data Members


        #region Construction

        /// <summary>
        /// With the default 20 minutes and 100 ms, SetMaxSampleCount gives 1,200,000 / 100 = 12000
        /// samples.
        /// </summary>
        public DataLog()
		{
			_parameterValueLogs = new ParameterValueLogCollection(this);
			_dataLogBuffer = NullDataLogBuffer.Singleton;
			SetMaxSampleCount();
		}

		/// <summary>
		/// Deactivate runs first so that subscriptions, the polling group and the buffer are
		/// released before the base node is disposed.
		/// </summary>
		public override void Dispose()
		{
			Deactivate();
			base.Dispose();
		}

		#region ISerializable
		// deserializing constructor
		internal DataLog(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Only a DocumentSerializationContext provides the finished callback; with any other
			// context nothing here computes MaxSampleCount, which keeps its default of null.
			DocumentSerializationContext serializationContext = context.Context as DocumentSerializationContext;
			if (serializationContext != null)
			{
				serializationContext.DeserializationFinished += DeserializationFinished;
			}
			// The key names must match the ones written in GetObjectData.
			_name = info.GetString("_name");
			_sampleRate = info.GetInt32("_sampleRate");
			_fileName = info.GetString("_fileName");
			_parameterValueLogs = info.Get<ParameterValueLogCollection>("_parameterValueLogs");

			_dataLogBuffer = NullDataLogBuffer.Singleton;

			// Documents whose context version is below 66 carry no capacity value and get
			// TimeSpan.MaxValue, which SetMaxSampleCount treats as unlimited.
			if (serializationContext == null || serializationContext.Version >= 66 /* includes 4.02b5.192*/)
			{
				_capacity = info.Get<TimeSpan>("_capacity");
			}
			else
			{
				_capacity = (TimeSpan)TimeSpan.MaxValue;
			}
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("_name", _name);
			info.AddValue("_sampleRate", _sampleRate);
			info.AddValue("_fileName", _fileName);
			info.AddValue("_parameterValueLogs", _parameterValueLogs);
			info.AddValue("_capacity", _capacity);
		}

		/// <summary>
		/// Runs after the whole document is read, so the sample limit is worked out from the
		/// restored capacity, rate and file name.
		/// </summary>
		void DeserializationFinished(DocumentSerializationContext context)
		{
			SetMaxSampleCount();
		}

		#endregion

		#endregion

        /// <summary>
        /// Write-only hook; the file name setter calls it with the name after the extension has
        /// been added.
        /// </summary>
        public AllowFileNameChangeDelegate IsFileNameChangeAllowed
        {
            set { _isFileNameChangeAllowed = value; }
        }

        /// <summary>
        /// Time from the buffer's original start to its most recent sample.
        /// </summary>
        public TimeSpan CurrentTimeSpan
        {
            get { return LastUpdateTime - OriginalStartTime; }
        }

		#region Activate/Deactivate

		/// <summary>
		/// A second call while active does nothing. If the first buffer cannot be built, the
		/// failure is only traced and reported: the exception leaves CreateDataLogBuffer before its
		/// subscription step, Active stays false and a later call can try again.
		/// </summary>
		public void Activate(ParameterDocumentUserRegistry parameterDocumentUserRegistry, INetworkProvider networkProvider)
		{
			if (Active)
			{
				return;
			}
			_parameterDocumentUserRegistry = parameterDocumentUserRegistry;
			_networkProvider = networkProvider;

			try
			{
				CreateDataLogBuffer(false, false);
			}
			catch (Exception e)
			{
				DataCacheStorageFailure(e);
			}
		}

		/// <summary>
		/// Each log is deactivated against the current polling group before that group is disposed
		/// and the placeholder put back.
		/// </summary>
		public void Deactivate()
		{
			if (_parameterDocumentUserRegistry != null)
			{
				foreach (ParameterValueLog log in _parameterValueLogs)
				{
					log.Deactivate(_pollingGroup, _parameterDocumentUserRegistry);
				}
                Unregister(_parameterDocumentUserRegistry);
            	_parameterDocumentUserRegistry = null;
			}
			_pollingGroup.Dispose();
			_pollingGroup = NullParameterPollingGroup.Singleton;
			if (_networkProvider != null)
			{
				_networkProvider.NetworkChanged -= NetworkChanged;
				_networkProvider = null;
			}
			if (_network != null)
			{
				_network.DeviceCreated -= NetworkDeviceCreated;
			}
			foreach (ISession session in _activeSessions)
			{
				session.Reconnecting -= SessionReconnecting;
				session.Disposed -= SessionDisposed;
			}
			_activeSessions.Clear();

			// Putting the null buffer back makes Active false, so the next Activate call makes the
			// first-time subscriptions again.
			if (_dataLogBuffer != null)
			{
				_dataLogBuffer.Dispose();
				_dataLogBuffer = NullDataLogBuffer.Singleton;
			}
		}

		private Boolean Active
		{
			get { return _dataLogBuffer != NullDataLogBuffer.Singleton && _parameterDocumentUserRegistry != null; }
		}

		#endregion

		/// <summary>
		/// Disposes the current buffer and builds a new one; with a file name set, clearing makes
		/// it create the file again instead of reopening it.
		/// </summary>
		public void Clear()
		{
			CreateDataLogBuffer(true, true);
		}


        /// <summary>
        /// Null means no sample limit: the capacity is TimeSpan.MaxValue or a file name is set.
        /// </summary>
        public Int32? MaxSampleCount { get; private set; }

		#region ConnectionStatusChanged/LoggingStateChanged

        //Event will fire upon registration
        //Fires if device disconnects or something fails to notify UI.
        public event Action<Boolean> ConnectionStatusChanged
		{
			add
			{
                // A handler that is already subscribed is ignored. Otherwise it is added and the
                // whole delegate is invoked, so every subscriber, not just the new one, gets the
                // current connection status.
                if (_connectionStatusChanged != null && Array.IndexOf(_connectionStatusChanged.GetInvocationList(), value) >= 0)
				{
					return;
				}
				_connectionStatusChanged += value;
                _connectionStatusChanged(ConnectedToDevice);
			}
			remove
			{	
				_connectionStatusChanged -= value;
			}
		}

        //Event will fire upon registration
		public event Action<LoggingState> LoggingStateChanged
        {
			add
			{
                // Same pattern as ConnectionStatusChanged: duplicates are skipped, and every
                // subscriber gets the current State when one is added.
                if (_loggingStateChanged != null && Array.IndexOf(_loggingStateChanged.GetInvocationList(), value) >= 0)
				{
					return;
				}
				_loggingStateChanged += value;
                _loggingStateChanged(State);
			}
			remove
			{
				_loggingStateChanged -= value;
			}
		}

		#endregion ConnectionStatusChanged/LoggingStateChanged

		#region Public Properties

		public Int32 SampleRate
		{
			get { return _sampleRate; }
			set
			{
				// The rate has to stay below the capacity in milliseconds; with 20 minutes, any
				// value of 1,200,000 or more is rejected.
				if(_sampleRate == value)
				{
					return;
				}
				if (value >= Capacity.TotalMilliseconds)
				{
					throw new ArgumentOutOfRangeException("SampleRate", "Value must be less than the Capacity.");
				}
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("SampleRate", "Value must be greater than zero.");
				}

				// A new rate changes the sample limit (20 minutes at 300 ms gives 4000), the live
				// polling group rate, and adds a SampleRateChanged event to the buffer.
				_sampleRate = value;
				SetMaxSampleCount();
				SignalPropertyChanged("SampleRate");
				_pollingGroup.UpdateRate = value;
				LogEvent(new DataLogBuffer.EventInstance(DataLogBuffer.Event.SampleRateChanged, DateTime.Now));
			}
		}

        //This is the capacity of the internal memory based datasource
        //Note Backed by file uses MaxValue as a magic number
        //     ToolKit will hang or crash when too much internal memory is used.
        //     TimeSpan.Max goes well past int32 which causes an overflow.
		public TimeSpan Capacity
		{
			get { return _capacity; }
			set
			{
				if (_capacity == value)
				{
					return;
				}
                // maximum value signifies unlimited
				if (value.TotalMilliseconds <=  SampleRate)
				{
					throw new ArgumentOutOfRangeException("Capacity", "Value must be greater than the SampleRate.");
				}
				_capacity = value;
				SetMaxSampleCount();
				SignalPropertyChanged("Capacity");
			}
		}

		public Boolean LoggingEnabled
		{
			get { return _pollingGroup.Enabled; }
			set
			{
				// Without a real buffer the polling group is disabled whatever value is passed and
				// no buffer is started or stopped, but listeners are still told the state.
				_pollingGroup.Enabled = _dataLogBuffer != NullDataLogBuffer.Singleton && value;
                if (_dataLogBuffer != NullDataLogBuffer.Singleton)
                {
                    if (value && !_dataLogBuffer.IsDataLogStarted)
                    {
                        _dataLogBuffer.Start();
                    }
                    else if (!value && _dataLogBuffer.IsDataLogStarted)
                    {
                        _dataLogBuffer.Stop();
                    }
                }
				NotifyLoggingStateChanged();
			}
		}

        

		public LoggingState State
		{
			get
			{
				// A storage failure takes priority, so a failed buffer reports Error even when
				// logging is off.
				if (_dataLogBuffer.HasStorageFailure)
				{
					return LoggingState.Error;
				}
				if (!LoggingEnabled)
				{
					return LoggingState.NotLogging;
				}
				if (String.IsNullOrEmpty(_fileName))
				{
					return LoggingState.InMemory;
				}
				return LoggingState.ToFile;
			}
		}

		public Boolean ConnectedToDevice
		{
			get { return _activeSessions.Count > 0; }
		}

		public Boolean ExportAllowed
		{
			get
			{
                // Export requires a buffer with no storage failure that holds at least one sample.
                return State != LoggingState.Error && _dataLogBuffer.HasData;
			}
		}

		public String Name
		{
			get
			{
				return _name;
			}
			set
			{
				// The undo operation is built from the old and new names before the field changes.
				var operation = new EditOperation<String>(this, "Name", _name, value);
				_name = value;
				SignalPropertyChanged(operation);
			}
		}

		public String FileName
		{
			get { return _fileName; }
			set
			{
				// Only a non-null value that equals the current name returns early; the comparison
				// uses the value before the extension is added.
				if (value != null && value.Equals(_fileName))
				{
					return;
				}
				// For example, "run1" becomes "run1.wlog", while "run1.wlog", null and empty are
				// used as given.
				String newFilename = String.IsNullOrEmpty(value) || value.EndsWith(".wlog") ? value : value + ".wlog";

				if (!String.IsNullOrEmpty(newFilename) && !_isFileNameChangeAllowed(this, newFilename))
				{
					throw new ArgumentException("Another DataLog is already using this file.");
				}

			    // If the buffer cannot be built for the new name, the old name is put back and the
			    // exception is passed on, so the name always matches the buffer that was last
			    // built.
			    String old = _fileName;
				_fileName = newFilename;

				try
				{
					// Disposes the current buffer and then opens the named file if it exists or
					// creates it, or builds an in-memory buffer when the name is empty.
					CreateDataLogBuffer(true, false);
				}
				catch (Exception e)
				{
					Trace.WriteLine("Error in datalog cache: " + e.Message);
					_fileName = old;
					throw e;
				}
				
				// The name edit and the capacity change that follows are grouped into one change
				// operation.
				BeginAggregatingChangeOperations("Change FileName from " + old + " to " + _fileName);
				var operation = new EditOperation<String>(this, "FileName", old, _fileName);
				// Cannot set until after the FileName has been set because it is invalidation by changing the FileName
				Capacity = String.IsNullOrEmpty(_fileName) ? new TimeSpan(0, 20, 0) : TimeSpan.MaxValue;
				SignalPropertyChanged(operation);
				EndAggregatingChangeOperations();

				NotifyLoggingStateChanged();
			}
		}

        /// <summary>
        /// Gets the most recent time a sample was recorded for this log, even if there are still samples in the queue.
        /// </summary>
        public DateTime LastUpdateTime
        {
            get
            {
                // The check runs only when sessions exist and none of them is connected.
                if (_activeSessions.Count > 0 && !_activeSessions.Exists(session => session.IsConnected))
                {
                    // Sessions may be reconnecting, but reported LastUpdateTime won't stop at now in that case
                    // If disconnected all sessions while Logging, then show reconnecting back if at least one reconnects
                    _dataLogBuffer.SessionsReconnecting();
                }
                return _dataLogBuffer.LastUpdateTime;
            }
        }

        public Boolean HasData { get { return _dataLogBuffer.HasData; } }

        public DateTime OriginalStartTime { get { return _dataLogBuffer.OriginalStartTime; } }

        public Boolean IsCircularBuffer { get { return _dataLogBuffer.IsCircular; } }

		/// <summary>
		/// Called whenever the rate, capacity or file name changes, and also updates the current
		/// buffer, including the null buffer.
		/// </summary>
		private void SetMaxSampleCount()
		{
            // NOTE: File Backed when capacity is Max means unlimited capacity
			if (Capacity.Equals(TimeSpan.MaxValue) || !String.IsNullOrEmpty(FileName))
			{
				MaxSampleCount = null;
			}
			else
			{
				// Rounded down; 20 minutes at 70 ms gives 1,200,000 / 70 = 17142.86, so 17142.
				MaxSampleCount = (Int32)Math.Floor(Capacity.TotalMilliseconds / SampleRate);
			}
			_dataLogBuffer.MaxSampleCount = MaxSampleCount;
		}

		#endregion Public Properties

		#region Parameter Data Logging

        /// <summary>
        /// The units come from the descriptor; with no descriptor they are null.
        /// </summary>
        public ParameterValueLog AddParameterValueLog(LocalizedString label, ToolParameterName toolParameterName, ParameterDescriptor parameterDescriptor, LocalizedEnumeration enumeration)
        {
            return AddParameterValueLog(toolParameterName,
                                        label,
                                        (parameterDescriptor == null) ? null : new LocalizedString(parameterDescriptor.Units),
                                        parameterDescriptor,
                                        enumeration);
        }

		public ParameterValueLog AddParameterValueLog(ToolParameterName toolParameterName, LocalizedString label, LocalizedString units, ParameterDescriptor paramDescriptor, LocalizedEnumeration enumeration)
		{
			// If a log with this name already exists it is reused, and the label, units,
			// descriptor and enumeration passed here are ignored.
			var log = _parameterValueLogs.GetLogWithName(toolParameterName);
            if (log == null)
            {
            	log = new ParameterValueLog(toolParameterName, label, units, paramDescriptor, enumeration);
            }
		    Add(log);

			return log;
		}

        public IEnumerable<ParameterValueSample> GetAllSamples(ToolParameterName toolParameterName)
        {
            return _dataLogBuffer.GetAllSamples(toolParameterName);
        }

		//Pulled out to be used if parameters are dynamically added and not done at startup
		public void Add(ParameterValueLog parameterValueLog)
		{
			// The collection never holds the same log twice, but when the data log is active the
			// buffer is still attached and the log registered even if the log was already present.
			if(!_parameterValueLogs.Contains(parameterValueLog))
			{
				_parameterValueLogs.Add(parameterValueLog);
			}
			if (Active)
			{
				parameterValueLog.SetDataLogBuffer(_dataLogBuffer);
				parameterValueLog.Register(_parameterDocumentUserRegistry, GetPollingGroup);
			}
		}

		public void Remove(ParameterValueLog parameterValueLog)
		{
			if(!_parameterValueLogs.Contains(parameterValueLog))
			{
				return;
			}
			// A log can only be registered while the registry is held, so deactivation is skipped
			// without it.
			if (_parameterDocumentUserRegistry != null)
			{
				parameterValueLog.Deactivate(_pollingGroup, _parameterDocumentUserRegistry);
			}
			_parameterValueLogs.Remove(parameterValueLog);
		}

		#endregion

		#region IParameterDocumentUser

		private IParameterPollingGroup GetPollingGroup()
		{
		    // A real group is created only once, and only after a network is known.
		    if (_pollingGroup == NullParameterPollingGroup.Singleton && _network != null)
		    {
                // Can't make an actual polling group unless we have a network
		        var enabled = _pollingGroup.Enabled;
		        _pollingGroup = _network.CreatePollingGroup();
		        _pollingGroup.UpdateRate = SampleRate;
		        _pollingGroup.Enabled = enabled;
		    }
			return _pollingGroup;
		}

		#endregion

		#region File Backed Datalogging Helpers

		private String FilePath
		{
			get
			{
                return ApplicationProperties.Singleton.DataLogFileDirectory + "//" + _fileName;
			}
		}

		/// <summary>
		/// Swaps in a new buffer: file-backed when a file name is set, in-memory otherwise. If the
		/// file cannot be opened or created, the previous buffer is restored (marked as failed when it
		/// was disposed) and the exception is
		/// rethrown. When the previous buffer was the null buffer, this is the first activation, so
		/// network and registry subscriptions are made here exactly once.
		/// </summary>
		private void CreateDataLogBuffer(Boolean disposeOfCurrentBuffer, Boolean clearing)
		{
			var oldBuffer = _dataLogBuffer;
			// Resets a failure left by an earlier try on the null buffer, so a retry does not
			// report Error straight away.
			if (_dataLogBuffer == NullDataLogBuffer.Singleton)
			{
				_dataLogBuffer.HasStorageFailure = false;
			}
			if (disposeOfCurrentBuffer)
			{
				_dataLogBuffer.Dispose();
			}
            
			if (!String.IsNullOrEmpty(_fileName))
			{
				try
				{
					_dataLogBuffer = GetDataLogFile(clearing);
				}
				catch (Exception e)
				{
					_dataLogBuffer = oldBuffer;
					// The null buffer and a disposed previous buffer get the failure flag here; a
					// real previous buffer that was not disposed is still usable and stays in place.
					// The null buffer stays the mark of a log not yet activated.
					if (disposeOfCurrentBuffer || _dataLogBuffer == NullDataLogBuffer.Singleton)
					{
						_dataLogBuffer.HasStorageFailure = true;
					}
					throw e;
				}
			}
			else
			{
				// The new in-memory buffer starts with the limit that is current at this point.
				_dataLogBuffer = new InMemoryDataLogBuffer(DataCacheStorageFailure) { MaxSampleCount = MaxSampleCount };
			}

			// Every log is moved to the new buffer, and the buffer starts only if the polling
			// group is already enabled.
			foreach (ParameterValueLog log in _parameterValueLogs)
			{
				log.SetDataLogBuffer(_dataLogBuffer);
			}

			if (LoggingEnabled)
			{
				_dataLogBuffer.Start();
			}

			// Runs only when the previous buffer was the null buffer. Exceptions above leave
			// before this point, so a failed first activation makes no subscriptions.
			if (oldBuffer == NullDataLogBuffer.Singleton)
			{
				_networkProvider.NetworkChanged += NetworkChanged;
				Register(_parameterDocumentUserRegistry, null);
                foreach (ParameterValueLog log in _parameterValueLogs)
				{
					log.Register(_parameterDocumentUserRegistry, GetPollingGroup);
				}
			}
		}

		private FileBackedDataLogBuffer GetDataLogFile(Boolean clearing)
		{
			// An existing file is reopened, so its samples are kept, unless the log is being
			// cleared.
			if (!clearing && File.Exists(FilePath))
			{
                return OpenDataLogFile(FilePath);
			}
			return CreateDataLogFile(FilePath);
		}

		private FileBackedDataLogBuffer CreateDataLogFile(String fileName)
		{
			// The main file and its recovery file are both created at format version 1.
			FormattedStream formattedStream = CreateFormattedStream(fileName, FormattedStream.FormatTypes.DataLog, (UInt16)1);
			FormattedStream recoveryFormattedStream = CreateFormattedStream(GetRecoveryFileName(fileName), FormattedStream.FormatTypes.DataLogPartial, (UInt16)1);
			return FileBackedDataLogBuffer.Create(formattedStream, recoveryFormattedStream, DataCacheStorageFailure);
		}

		private static String GetRecoveryFileName(String fileName)
		{
			// For example, "run1.wlog" gets the recovery file "run1.wlog.recovery".
			return fileName + ".recovery";
		}

		private FormattedStream CreateFormattedStream(String fileName, FormattedStream.FormatTypes formatTypes, UInt16 formatVersion)
		{
			//This stream is for interfacing with the file system
			FormattedStream formattedStream = null;
			FileStream filestream = null;
			try
			{
				// FileMode.Create truncates an existing file, and FileShare.None keeps other
				// handles out while it is open.
				filestream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
				formattedStream = new FormattedStream(filestream, formatTypes, formatVersion);
			}
			catch (Exception)
			{
				// Whichever object was created is closed, errors from closing are ignored, and the
				// original exception is rethrown with its stack trace.
				if (formattedStream != null)
				{
					try
					{
						formattedStream.Close();
						formattedStream = null;
					}
					catch (Exception)
					{
					}
				}
                else if (filestream != null)
				{
					try
					{
						filestream.Close();
						filestream = null;
					}
					catch (Exception)
					{
					}
				}
				throw;
			}

			return formattedStream;
		}

		private FileBackedDataLogBuffer OpenDataLogFile(String fileName)
		{
			FormattedStream formattedStream = null;
			// The file is opened exclusively and is not created if it is missing.
			Stream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			try
			{
				formattedStream = new FormattedStream(fileStream);
				try
				{
					// A file of any other format type is rejected. The inner catch closes the
					// wrapper and traces the error, and the outer catch then closes the underlying
					// stream as well.
					if (formattedStream.FormatType != (UInt64)FormattedStream.FormatTypes.DataLog)
					{
						throw new FormatException("Unsupported file type.");
					}
				}
				catch (Exception e)
				{
					formattedStream.Close();
					Trace.WriteLine(String.Format("Error reading data log file {0}: {1}", _fileName, e.Message), "DataLog");
					throw;
				}
			}
			catch
			{
				fileStream.Close();
				throw;
			}

			//Create formatted stream for recovery file
            var recoveryFileName = GetRecoveryFileName(fileName);
		    FormattedStream recoveryFormattedStream;
			// An existing recovery file is opened and checked; otherwise a new one is created.
			if (File.Exists(recoveryFileName))
			{
				recoveryFormattedStream = OpenRecoveryFormattedStream(recoveryFileName);
			}
			else
			{
				recoveryFormattedStream = CreateFormattedStream(recoveryFileName, FormattedStream.FormatTypes.DataLogPartial, (UInt16)1);
			}

            try
            {
                return FileBackedDataLogBuffer.Open(formattedStream, recoveryFormattedStream, DataCacheStorageFailure);
            }
            catch(PartialDataLogFileException)
            {
                // A partial file is repaired from the recovery file, both streams are closed, and
                // the method calls itself to open the repaired file again.
                FileBackedDataLogBuffer.RecoverPartialFile(formattedStream, recoveryFormattedStream);
                formattedStream.Close();
                recoveryFormattedStream.Close();
                return OpenDataLogFile(fileName);
            }
	    }

        /// <summary>
        /// Works like the main file check, but requires the partial data log format type.
        /// </summary>
        private FormattedStream OpenRecoveryFormattedStream(String recoveryFileName)
        {
            FormattedStream recoveryFormattedStream = null;
            Stream recoveryFileStream = new FileStream(recoveryFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            try
            {
                recoveryFormattedStream = new FormattedStream(recoveryFileStream);
                try
                {
                    if (recoveryFormattedStream.FormatType != (UInt64)FormattedStream.FormatTypes.DataLogPartial)
                    {
                        throw new FormatException("Unsupported file type.");
                    }
                }
                catch (Exception e)
                {
                    recoveryFormattedStream.Close();
                    Trace.WriteLine(String.Format("Error reading data log recovery file {0}: {1}", recoveryFileName, e.Message), "DataLog");
                    throw;
                }
            }
            catch
            {
                recoveryFileStream.Close();
                throw;
            }
            return recoveryFormattedStream;

        }

	    /// <summary>
	    /// Given to every buffer as its failure callback. Listeners are told the state again, so a
	    /// buffer that has marked its failure shows up as Error.
	    /// </summary>
	    private void DataCacheStorageFailure(Exception failure)
		{
			Trace.WriteLine("Error in datalog cache: " + failure.Message);
			NotifyLoggingStateChanged();
		}

		#endregion

		#region Session Helpers

		/// <summary>
		/// Moves the DeviceCreated subscription from the old network to the new one; a null network
		/// only drops the old subscription.
		/// </summary>
		private void NetworkChanged(INetwork network)
		{
			if (_network != null)
			{
				_network.DeviceCreated -= NetworkDeviceCreated;
			}
			_network = network;
			if (_network != null)
			{
				_network.DeviceCreated += NetworkDeviceCreated;
			}
		}

		/// <summary>
		/// Used once: the first device on the network creates the polling group, and then the
		/// handler unsubscribes itself.
		/// </summary>
		private void NetworkDeviceCreated(Device device)
		{
			//Create PollingGroup since a Device is now available
			GetPollingGroup();
			_network.DeviceCreated -= NetworkDeviceCreated;
		}


        public void ParametersAvailable(IParameterDocument paramDocument, IParameterPollingGroup pollingGroup)
		{
			// The session events are subscribed on every call. A session not seen before changes
			// the connection status; a known session adds a Reconnected event to the buffer
			// instead.
			var session = paramDocument.Session;
			session.Disposed += SessionDisposed;
            session.Reconnecting += SessionReconnecting;
			if (!_activeSessions.Contains(session))
			{
				_activeSessions.Add(session);
				NotifyConnectedToDeviceChanged();
			}
            else
            {
                LogEvent(new DataLogBuffer.EventInstance(DataLogBuffer.Event.Reconnected, DateTime.Now));
            }
		}

		public void ParametersUnavailable(IParameterPollingGroup pollingGroup)
		{
			//SessionDisposed is what informs that the session is no longer valid
		}

		public void SecurityLevelChanged(IParameterPollingGroup pollingGroup)
		{
            // Listeners get the connection status again and the buffer records the security level
            // change.
            NotifyConnectedToDeviceChanged();
            LogEvent(new DataLogBuffer.EventInstance(DataLogBuffer.Event.SecurityLevelChaged, DateTime.Now));
		}

        public void Register(ParameterDocumentUserRegistry registry, ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider)
        {
            // The provider argument is not used; this object is always registered with its own
            // lazy GetPollingGroup.
            registry.RegisterIndependentParameterDocumentUser(this, GetPollingGroup);
        }

        public void Unregister(ParameterDocumentUserRegistry registry)
        {
            registry.UnregisterIndependentParameterDocumentUser(this);
        }

		#endregion

		#region Private Support Methods

		private void NotifyConnectedToDeviceChanged()
		{
		    if (_connectionStatusChanged != null)
		    {
                _connectionStatusChanged(ConnectedToDevice);
		    }
		}

		private void NotifyLoggingStateChanged()
		{
		    if (_loggingStateChanged != null)
		    {
                _loggingStateChanged(State);
		    }
		}

		private void SessionDisposed(ISession session)
		{
            // If a single Session was recreated, but we received
            // Disposed after a new session was Reconnected, this will remove
            // the old, and otherwise valid session.
            session.Reconnecting -= SessionReconnecting;
			// When the last session is gone, logging is turned off, which stops the buffer and
			// reports the new state before the connection status is sent.
			_activeSessions.Remove(session);
			if (!ConnectedToDevice)
			{
                // Disable Logging if we aren't even connected.
                // Otherwise we need to respond to new Reconnect sessions somehow.
				LoggingEnabled = false;
			}
			NotifyConnectedToDeviceChanged();
		}

        private void SessionReconnecting(ISession session)
        {
            // Writes a Reconnected event, the same one ParametersAvailable writes for a session it
            // already knows.
            LogEvent(new DataLogBuffer.EventInstance(DataLogBuffer.Event.Reconnected, DateTime.Now));
        }

		private void LogEvent(DataLogBuffer.EventInstance eventInstance)
		{
			// Goes to whichever buffer is current; while the data log is inactive that is the null
			// buffer.
			_dataLogBuffer.LogEvent(eventInstance);
		}

		#endregion

	    #region HTMLPlotData Export Support

        /// <summary>
        /// Export state shared by WritePlotData and the per-sample callback: the table being filled
        /// and, for each parameter, the one sample waiting for the row being built.
        /// </summary>
        private HtmlTable _exportTable;
		private Dictionary<ToolParameterName, ParameterValueSample> _exportRowSamples = new Dictionary<ToolParameterName, ParameterValueSample>();

    	public void WriteHTMLPlotData(Stream stream, DateTime startTime, TimeSpan duration)
        {
            HtmlTextWriter writer = null; // not XhtmlTextWriter: Mono's throws on every added attribute, and for this page both write the same
            try
            {
                // Closing the writer in the finally block also closes the StreamWriter and the
                // caller's stream.
                writer = new HtmlTextWriter(new StreamWriter(stream, UTF8Encoding.UTF8), "\t");
                writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?>");
                writer.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
                writer.AddAttribute("xmlns", "http://www.w3.org/1999/xhtml");
                writer.AddAttribute("xml:lang", CultureInfo.CurrentCulture.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Html);

                writer.RenderBeginTag(HtmlTextWriterTag.Head);
                writer.RenderBeginTag(HtmlTextWriterTag.Title);
                writer.RenderEndTag();
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Body);

                var table = new HtmlTable();
                table.Border = 1;
                table.CellSpacing = 0;
                table.CellPadding = 1;

                // The start-time table is written straight to the writer, while the data table is
                // filled by the following calls and rendered only after all its rows exist.
                WriteTitle(writer, startTime);
                WriteHeader(writer, table);
                WriteUnits(writer, table);
                WritePlotData(writer, table, startTime, duration);

                table.RenderControl(writer);
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.Flush();
            }
            catch(Exception e)
            {
                Trace.WriteLine("Error trying to create HTML Plot Data.  " + e.ToString());
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
            }

        }

        private void WriteTitle(HtmlTextWriter writer, DateTime startTime)
        {
            var table = new HtmlTable();
            var row = new HtmlTableRow();
            var cell = new HtmlTableCell();
            cell.Controls.Add(new LiteralControl("Time started:"));
            row.Cells.Add(cell);
            cell = new HtmlTableCell();
            cell.Controls.Add(new LiteralControl(startTime.ToString()));
            row.Cells.Add(cell);
            table.Rows.Add(row);
            table.RenderControl(writer);
        }

        private void WriteHeader(HtmlTextWriter writer, HtmlTable table)
        {
            var row = new HtmlTableRow();
            foreach (var log in _parameterValueLogs)
            {
                var cell = new HtmlTableCell();
                // Each parameter takes two columns, time and value, plus a third for the value
                // name when the export includes value names.
                cell.ColSpan = log.ExportIncludesValueNames ? 3 : 2;
                cell.Controls.Add(new LiteralControl(log.Label.ToString()));
                row.Cells.Add(cell);
            }
            table.Rows.Add(row);
        }

        private void WriteUnits(HtmlTextWriter writer, HtmlTable table)
        {
            var row = new HtmlTableRow();
            HtmlTableCell cell = new HtmlTableCell();
            foreach (var log in _parameterValueLogs)
            {
                cell = new HtmlTableCell();
                cell.Controls.Add(new LiteralControl("Seconds"));
                row.Cells.Add(cell);
                cell = new HtmlTableCell();
                cell.Controls.Add(new LiteralControl(log.Units.ToString()));
                // The units cell spans the value column and, when there is one, the value-name
                // column.
                cell.ColSpan = log.ExportIncludesValueNames ? 2 : 1;  //Cells with enumerations require an extra cell.
                row.Cells.Add(cell);
            }
            table.Rows.Add(row);
        }

        private void WritePlotData(HtmlTextWriter writer, HtmlTable table, DateTime startTime, TimeSpan duration)
        {
            _exportTable = table;
			// Samples arrive one at a time through WriteOneDataPoint; samples still waiting at the
			// end are written row by row until none are left.
			_dataLogBuffer.IterateSamples(startTime, duration, WriteOneDataPoint);
			while (_exportRowSamples.Count > 0)
			{
				WriteRow();
			}
        }

        private void WriteOneDataPoint(ToolParameterName paramName, ParameterValueSample sample)
        {
            // A parameter can hold only one waiting sample. Because a row may not take that sample
            // if an earlier one is still waiting, rows are written until it has gone. For example,
            // A at t0, B at t0, then A at t1: the second A writes one row holding both t0 samples,
            // and then A at t1 waits.
            while (_exportRowSamples.ContainsKey(paramName))
            {
                WriteRow();
            }
            // Only samples of parameters that have a log are queued; any other sample is dropped.
            foreach (var log in _parameterValueLogs)
            {
                if(log.ToolParameterName.Equals(paramName))
                {
                    _exportRowSamples.Add(paramName, sample);
                    break;
                }
            }
        }

        private void WriteRow()
        {
            var row = new HtmlTableRow();
            var written = new List<ToolParameterName>();
            foreach (var log in _parameterValueLogs)
            {
                if (_exportRowSamples.ContainsKey(log.ToolParameterName))
                {
					var sample = _exportRowSamples[log.ToolParameterName];
					// A waiting sample is written only if no other waiting sample is earlier, so
					// each row holds the earliest samples and later ones are left blank. With A
					// waiting at t1 and B at t0, A gets blank cells and B is written.
					if (!IsSampleTimeGreaterThanExistingRowSamples(sample.Time))
					{
                		var cell = new HtmlTableCell();
                    	// Seconds since the buffer's original start; a sample taken 1.5 s after
                    	// the start shows 1.5.
                    	cell.Controls.Add(new LiteralControl(((TimeSpan)(sample.Time - _dataLogBuffer.OriginalStartTime)).TotalSeconds.ToString()));
                    	row.Cells.Add(cell);
                    	cell = new HtmlTableCell();
	                    cell.Controls.Add(new LiteralControl(sample.Value.ToString()));
	                    row.Cells.Add(cell);
	                    if (log.ExportIncludesValueNames)
	                    {
	                        cell = new HtmlTableCell();
	                        cell.Controls.Add(new LiteralControl(log.GetValueName(sample.Value)));
	                        row.Cells.Add(cell);
	                    }
						written.Add(log.ToolParameterName);
					}
					else
					{
						AddEmptyCells(row, log.ExportIncludesValueNames ? 3 : 2);
					}

                }
                else
                {
                    AddEmptyCells(row, log.ExportIncludesValueNames ? 3 :2);
                }

            }
            // Written samples are removed only after the loop, so every comparison in the row sees
            // the same set of waiting samples.
            foreach (var name in written)
            {
                _exportRowSamples.Remove(name);
            }
            if (row.Cells.Count > 0)
            {
                _exportTable.Rows.Add(row);
            }
        }

	    /// <summary>
	    /// Strictly greater only, so samples with equal times all count as earliest and share a
	    /// row.
	    /// </summary>
	    private Boolean IsSampleTimeGreaterThanExistingRowSamples(DateTime sampleTime)
	    {
			foreach (var sample in _exportRowSamples.Values)
			{
				if (sampleTime > sample.Time)
				{
					return true;
				}
			}
			return false;
	    }

	    private void AddEmptyCells(HtmlTableRow tableRow, Int32 count)
	    {
		    // Fills the columns of a parameter that has no sample in this row, so later columns
		    // stay lined up under their headers.
		    for (Int32 i = 0; i < count; ++i)
		    {
                tableRow.Cells.Add(new HtmlTableCell());
		    }
	    }
        #endregion

    }
}
