// Stand-in for Obtanix.Datalog.Common.Datalog: a datalog the device keeps, read through MotoSim's XCP
// master. Where it lives in the device is given by variables of the master's A2L device:
//   ASBDatalog_<Name>_Metadata         ULONG[6]: state, fill behavior, record count, record capacity,
//                                      record max capacity, slot of the oldest record
//   ASBDatalog_<Name>_Item_<ItemName>  one per logged item: RecordMaxCapacity x Length elements of UBYTE,
//                                      SBYTE, UWORD, SWORD, ULONG, SLONG or FLOAT32_IEEE; record slot s holds
//                                      elements s*Length to s*Length+Length-1
// The slots 0 to RecordCapacity-1 form a ring: the k-th oldest record is in slot (oldest + k) % RecordCapacity.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MotoSim.Core.XCP.CAN;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;
using Obtanix.Datalog.Enumerations;
using Obtanix.Datalog.Interfaces;

namespace Obtanix.Datalog.Common
{
	public class Datalog : IEnumerable<IDatalogItem>
	{
		private List<IDatalogItem> mItems = new List<IDatalogItem>();
		private uint mOldestRecord;

		public event EventHandler UpdateComplete;
		public event UnhandledExceptionEventHandler UpdateFailed;
		public event EventHandler UploadComplete;
		public event UnhandledExceptionEventHandler UploadFailed;

		public Datalog( string name, DatalogEndianness endianness )
		{
			Name = name;
			Endianness = endianness;
		}

		public string Name { get; }

		public DatalogEndianness Endianness { get; }

		public DatalogState State { get; private set; }

		public DatalogFillBehavior FillBehavior { get; private set; }

		public uint RecordCount { get; private set; }

		public uint RecordCapacity { get; private set; }

		public uint RecordMaxCapacity { get; private set; }

		/// <summary>
		/// Number of items, as of the last upload.
		/// </summary>
		public int Count
		{
			get { return mItems.Count; }
		}

		/// <summary>
		/// Reads the datalog's state and then its records, oldest first, through the master. Reports each
		/// step; a failure or cancellation is reported with state Exception and ends the task faulted or
		/// cancelled.
		/// </summary>
		public Task<DatalogUpload> Upload( IXCPMaster master, CancellationToken cancellationToken, IProgress<DatalogUploadProgress> progress )
		{
			return Task.Run( () =>
			{
				try
				{
					var upload = UploadRecords( master, cancellationToken, progress );
					UploadComplete?.Invoke( this, EventArgs.Empty );
					return upload;
				}
				catch( Exception ex )
				{
					progress?.Report( new DatalogUploadProgress( Name, DatalogUploadState.Exception, 0 ) { Exception = ex, WasCancelled = ex is OperationCanceledException } );
					UploadFailed?.Invoke( this, new UnhandledExceptionEventArgs( ex, false ) );
					throw;
				}
			} );
		}

		public IEnumerator<IDatalogItem> GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private DatalogUpload UploadRecords( IXCPMaster master, CancellationToken cancellationToken, IProgress<DatalogUploadProgress> progress )
		{
			progress?.Report( new DatalogUploadProgress( Name, DatalogUploadState.Initiating, 0 ) );
			var variables = Update( master );

			int count = (int)Math.Min( RecordCount, RecordCapacity );

			var records = new List<XCPUploadResult[]>();
			for( int index = 0; index < count; index++ )
			{
				cancellationToken.ThrowIfCancellationRequested();
				int slot = (int)( ( mOldestRecord + index ) % RecordCapacity );
				progress?.Report( new DatalogUploadProgress( Name, DatalogUploadState.Uploading, 100.0 * index / count ) { CurrentRecord = slot, IteratorIndex = index, TotalNumberOfRecords = count } );

				var elements = new List<IXCPVariable>();
				foreach( var variable in variables )
				{
					int length = (int)variable.Key.Descriptor.Length;
					int size = ElementSize( variable.Value.DataType );
					for( int j = 0; j < length; j++ )
						elements.Add( new XCPVariable( variable.Value.Name, variable.Value.DataType, variable.Value.Conversion, variable.Value.Address + (uint)( ( slot * length + j ) * size ) ) );
				}
				var results = master.Upload( elements.ToArray() ).Result.ToArray();
				var failed = results.FirstOrDefault( x => x.HasError );
				if( failed != null )
					throw new IOException( string.Format( "Datalog {0}, record {1}: {2}", Name, slot, failed.Error ) );
				records.Add( results );
			}

			progress?.Report( new DatalogUploadProgress( Name, DatalogUploadState.Parsing, 100 ) );
			foreach( var record in records )
			{
				int offset = 0;
				foreach( var item in variables.Select( x => x.Key ) )
				{
					int length = (int)item.Descriptor.Length;
					( (IDatalogRecordSink)item ).AddRecord( record.Skip( offset ).Take( length ).Select( x => x.Value ).ToArray() );
					offset += length;
				}
			}
			return new DatalogUpload( Name, variables.Select( x => x.Key ).ToList() );
		}

		/// <summary>
		/// Reads the metadata and sets up the (empty) items; raises UpdateComplete, or UpdateFailed and throws.
		/// Returns each item with its device variable.
		/// </summary>
		private List<KeyValuePair<IDatalogItem, XCPVariable>> Update( IXCPMaster master )
		{
			try
			{
				var device = ( master as XCPCANMaster )?.Device?.Parent?.Device;
				string prefix = "ASBDatalog_" + Name + "_";
				if( device == null || !device.TryGetXCPVariable( prefix + "Metadata", out IXCPVariable metadataVariable ) )
					throw new InvalidOperationException( string.Format( "The device of the XCP master has no datalog {0}.", Name ) );

				var result = master.Upload( new[] { metadataVariable } ).Result.Single();
				if( result.HasError )
					throw new IOException( string.Format( "Datalog {0} metadata: {1}", Name, result.Error ) );
				var metadata = (uint[])result.Value.ToType( typeof( uint[] ), null );
				if( metadata.Length < 6 || metadata[3] == 0 || metadata[3] > metadata[4] )
					throw new InvalidDataException( string.Format( "Datalog {0} metadata is invalid.", Name ) );

				var variables = new List<KeyValuePair<IDatalogItem, XCPVariable>>();
				foreach( var characteristic in device.Characteristics.Where( x => x.Key.StartsWith( prefix + "Item_" ) ) )
				{
					var variable = (XCPVariable)characteristic.Value;
					uint length = (uint)( variable.MatrixDim.TotalNumberOfElements / metadata[4] );
					var descriptor = new DatalogItemDescriptor( characteristic.Key.Substring( prefix.Length + 5 ), length );
					variables.Add( new KeyValuePair<IDatalogItem, XCPVariable>( CreateItem( variable.DataType, descriptor ), variable ) );
				}

				State = (DatalogState)metadata[0];
				FillBehavior = (DatalogFillBehavior)metadata[1];
				RecordCount = metadata[2];
				RecordCapacity = metadata[3];
				RecordMaxCapacity = metadata[4];
				mOldestRecord = metadata[5];
				mItems = variables.Select( x => x.Key ).ToList();
				UpdateComplete?.Invoke( this, EventArgs.Empty );
				return variables;
			}
			catch( Exception ex )
			{
				UpdateFailed?.Invoke( this, new UnhandledExceptionEventArgs( ex, false ) );
				throw;
			}
		}

		private static IDatalogItem CreateItem( string dataType, DatalogItemDescriptor descriptor )
		{
			bool isArray = descriptor.Length > 1;
			switch( dataType )
			{
				case "UBYTE": return isArray ? (IDatalogItem)new UInt8ArrayDatalogRecordItem( descriptor ) : new UInt8ScalarDatalogRecordItem( descriptor );
				case "SBYTE": return isArray ? (IDatalogItem)new Int8ArrayDatalogRecordItem( descriptor ) : new Int8ScalarDatalogRecordItem( descriptor );
				case "UWORD": return isArray ? (IDatalogItem)new UInt16ArrayDatalogRecordItem( descriptor ) : new UInt16ScalarDatalogRecordItem( descriptor );
				case "SWORD": return isArray ? (IDatalogItem)new Int16ArrayDatalogRecordItem( descriptor ) : new Int16ScalarDatalogRecordItem( descriptor );
				case "ULONG": return isArray ? (IDatalogItem)new UInt32ArrayDatalogRecordItem( descriptor ) : new UInt32ScalarDatalogRecordItem( descriptor );
				case "SLONG": return isArray ? (IDatalogItem)new Int32ArrayDatalogRecordItem( descriptor ) : new Int32ScalarDatalogRecordItem( descriptor );
				case "FLOAT32_IEEE": return isArray ? (IDatalogItem)new Float32ArrayDatalogRecordItem( descriptor ) : new Float32ScalarDatalogRecordItem( descriptor );
				default: throw new InvalidDataException( string.Format( "Datalog item {0} has data type {1}, which a datalog can't hold.", descriptor.Name, dataType ) );
			}
		}

		private static int ElementSize( string dataType )
		{
			switch( dataType )
			{
				case "UBYTE":
				case "SBYTE": return 1;
				case "UWORD":
				case "SWORD": return 2;
				default: return 4;
			}
		}
	}
}
