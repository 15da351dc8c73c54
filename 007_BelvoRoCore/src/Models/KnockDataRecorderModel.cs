/*
 * Exports the recorded knock records to a MAT file, one named matrix per record field. The export
 * holds mSyncRoot for the whole run. It writes the information structure first, then a numeric
 * array for each scalar field, then matrices built from each record's signal and FFT arrays.
 * Exporting to a delimited text file is refused.
 */
using System;
using System.Linq;

using MotoSim.Common.IO;

using BelvoRo.Core.Interfaces;

namespace BelvoRo.Core.Models
{
	/// <summary>
	/// KnockDataRecorder data model
	/// </summary>
	public sealed class KnockDataRecorderModel : DataRecorderModel<KnockDataRecord>
	{
		#region [Constructors/Destructor]

		//*****************************************************************************
		// Constructors/Destructor
		//*****************************************************************************
		#region KnockDataRecorderModel()

		/// <summary>
		/// Initializes a new instance of the KnockDataRecorderModel class.  This instance handles a collection of 
		/// recorded KnockDataRecord
		/// </summary>
		/// <param name="capacity">The maximum number of records used by the the recorder</param>
		public KnockDataRecorderModel( int capacity = 1000 )
			: base( capacity )
		{ }

		#endregion

		#endregion

		#region [Methods]

		//*****************************************************************************
		// Methods
		//*****************************************************************************
		#region ExportToMatFile(...)

		/// <summary>
		/// Exports the recorded data to a Mat file
		/// </summary>
		/// <param name="filename">The Mat file name</param>
		/// <param name="connection">The ECM connection instance</param>
		public override void ExportToMatFile( String filename, ILECMConnection connection )
		{
			// Holding mSyncRoot for the whole export keeps mRecords from changing between the many
			// Select passes, provided other code that changes the records takes the same lock.
			// Otherwise one array could have a different length or record order from another.
			lock (mSyncRoot)
			{
				// When the recorder is empty, no MatFileWriter is created and the method returns
				// without touching the file.
				if (Count > 0)
				{
					// The using block disposes the writer even if a write throws partway, so a
					// failed export may leave a partial file behind.
					using (MatFileWriter mat = new MatFileWriter( filename ))
					{
						// write the information structure
						WriteInformationMatStruct( mat, connection );

						// write the numeric matrices
						mat.Write( new MatDoubleMatrix( "AverageSpeed", mRecords.Select( x => x.AverageSpeed ).ToArray( ), copy: true ) );
						// Each scalar array here holds one entry per record, in mRecords order, so
						// index i refers to the same record in every matrix.
						mat.Write( new MatDoubleMatrix( "SamplingFrequency", mRecords.Select( x => x.SamplingFrequency ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockEventNumber", mRecords.Select( x => x.KnockEventNumber ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceEventNumber", mRecords.Select( x => x.ReferenceEventNumber ).ToArray( ), copy: true ) );
						// The cast to Double lets KnockWindow go into a double matrix whatever its
						// declared type.
						mat.Write( new MatDoubleMatrix( "KnockWindow", mRecords.Select( x => (Double)x.KnockWindow ).ToArray( ), copy: true ) );
						// The value is cast to Int32 before subtracting 20 so the result can go
						// below zero and then be clamped by Math.Max. For example, ReferenceWindow
						// 25 gives 5.0, while 10 gives Math.Max(0.0, -10), which is 0.0.
						mat.Write( new MatDoubleMatrix( "ReferenceWindow", mRecords.Select( x => (Double)Math.Max( 0.0, (Int32)x.ReferenceWindow - 20 ) ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockSensor", mRecords.Select( x => x.KnockSensor ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceSensor", mRecords.Select( x => x.ReferenceSensor ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockNumberOfSamples", mRecords.Select( x => x.KnockNumberOfSamples ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockNumberOfSaturatedSamples", mRecords.Select( x => x.KnockNumberOfSaturatedSamples ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceNumberOfSamples", mRecords.Select( x => x.ReferenceNumberOfSamples ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceNumberOfSaturatedSamples", mRecords.Select( x => x.ReferenceNumberOfSaturatedSamples ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockStartAngle", mRecords.Select( x => x.KnockStartAngle ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceStartAngle", mRecords.Select( x => x.ReferenceStartAngle ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockStopAngle", mRecords.Select( x => x.KnockStopAngle ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceStopAngle", mRecords.Select( x => x.ReferenceStopAngle ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockRatio", mRecords.Select( x => x.KnockRatio ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockSaturation", mRecords.Select( x => x.KnockSaturation ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceSaturation", mRecords.Select( x => x.ReferenceSaturation ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockFFTIntegral", mRecords.Select( x => x.KnockFFTIntegral ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceFFTIntegral", mRecords.Select( x => x.ReferenceFFTIntegral ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockFFTMean", mRecords.Select( x => x.KnockFFTMean ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceFFTMean", mRecords.Select( x => x.ReferenceFFTMean ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "KnockFFTPeak", mRecords.Select( x => x.KnockFFTPeak ).ToArray( ), copy: true ) );
						mat.Write( new MatDoubleMatrix( "ReferenceFFTPeak", mRecords.Select( x => x.ReferenceFFTPeak ).ToArray( ), copy: true ) );
						// From here on each record holds an array rather than a scalar.
						// StackAsColumnVectors combines the per-record arrays into one matrix, and
						// copy is passed as false instead of true.
						mat.Write( new MatDoubleMatrix( "KnockFFTFrequencies", mRecords.Select( x => x.KnockFFTFrequencies ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
						mat.Write( new MatDoubleMatrix( "ReferenceFFTFrequencies", mRecords.Select( x => x.ReferenceFFTFrequencies ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
						mat.Write( new MatDoubleMatrix( "KnockFFT", mRecords.Select( x => x.KnockFFT ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
						mat.Write( new MatDoubleMatrix( "ReferenceFFT", mRecords.Select( x => x.ReferenceFFT ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
						// The raw knock and reference signals come last, after the FFT data,
						// following the same field-by-field pattern.
						mat.Write( new MatDoubleMatrix( "KnockSignal", mRecords.Select( x => x.KnockSignal ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
						mat.Write( new MatDoubleMatrix( "ReferenceSignal", mRecords.Select( x => x.ReferenceSignal ).ToArray( ).StackAsColumnVectors( ), copy: false ) );
					}
				}
			}
		}

		#endregion

        #region ExportToDelimitedFile(...)
        /// <summary>
        /// Exporting to a delimited text file is not supported for knock data records
        /// </summary>
        /// <param name="filename">The delimited text file name</param>
        /// <param name="connection">The ECM connection instance</param>
        /// <param name="delimiter">The delimiter used to separate the values in the file</param>
        public override void ExportToDelimitedFile( String filename, ILECMConnection connection, String delimiter = "," )
        {
            // The override always throws, so callers of the base export API must catch
            // NotSupportedException or use ExportToMatFile for knock data.
            throw new NotSupportedException( "Exporting Knock Data records to a delimited text file format is not supported." );
        }
        #endregion

		#endregion
	}
}
