// Stand-in for Obtanix.Datalog.Common.DatalogUploadProgress: one progress report of a datalog upload.

using System;
using Obtanix.Datalog.Enumerations;

namespace Obtanix.Datalog.Common
{
	public sealed class DatalogUploadProgress
	{
		internal DatalogUploadProgress( string datalogName, DatalogUploadState state, double progress )
		{
			DatalogName = datalogName;
			State = state;
			Progress = progress;
		}

		public string DatalogName { get; }

		public DatalogUploadState State { get; }

		/// <summary>
		/// Percent of this datalog's upload done, 0 to 100.
		/// </summary>
		public double Progress { get; }

		/// <summary>
		/// While Uploading: the record slot being read, its position in the upload (from 0) and the
		/// number of records uploaded.
		/// </summary>
		public int CurrentRecord { get; internal set; }

		public int IteratorIndex { get; internal set; }

		public int TotalNumberOfRecords { get; internal set; }

		/// <summary>
		/// With state Exception: why the upload ended, and whether it was cancelled.
		/// </summary>
		public Exception Exception { get; internal set; }

		public bool WasCancelled { get; internal set; }
	}
}
