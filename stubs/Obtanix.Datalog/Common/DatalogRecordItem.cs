// Stand-in for the record items of Obtanix.Datalog.Common: the records of one datalog item, a scalar
// (one element per record) or an array (Length elements per record) of one element type.

using System;
using System.Collections.Generic;
using Obtanix.Datalog.Interfaces;

namespace Obtanix.Datalog.Common
{
	internal sealed class DatalogItemDescriptor : IDatalogItemDescriptor
	{
		public DatalogItemDescriptor( string name, uint length )
		{
			Name = name;
			Length = length;
		}

		public string Name { get; }

		public uint Length { get; }
	}

	/// <summary>
	/// Takes one record read from the device: Length element values.
	/// </summary>
	internal interface IDatalogRecordSink
	{
		void AddRecord( IConvertible[] values );
	}

	/// <summary>
	/// The records of a datalog item; record i is this[i].
	/// </summary>
	public abstract class DatalogRecordItem<T> : IDatalogItem, IDatalogRecordSink
	{
		private readonly List<T> mRecords = new List<T>();

		protected DatalogRecordItem( IDatalogItemDescriptor descriptor )
		{
			Descriptor = descriptor;
		}

		public IDatalogItemDescriptor Descriptor { get; }

		public int Count
		{
			get { return mRecords.Count; }
		}

		public T this[int recordIndex]
		{
			get { return mRecords[recordIndex]; }
		}

		/// <summary>
		/// Adds a record: a scalar item takes the first value, an array item all of them.
		/// </summary>
		void IDatalogRecordSink.AddRecord( IConvertible[] values )
		{
			if( !typeof( T ).IsArray )
			{
				mRecords.Add( (T)values[0].ToType( typeof( T ), null ) );
				return;
			}

			Type elementType = typeof( T ).GetElementType();
			Array record = Array.CreateInstance( elementType, values.Length );
			for( int i = 0; i < values.Length; i++ )
				record.SetValue( values[i].ToType( elementType, null ), i );
			mRecords.Add( (T)(object)record );
		}
	}

	public sealed class BooleanScalarDatalogRecordItem : DatalogRecordItem<bool>
	{
		internal BooleanScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class BooleanArrayDatalogRecordItem : DatalogRecordItem<bool[]>
	{
		internal BooleanArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt8ScalarDatalogRecordItem : DatalogRecordItem<byte>
	{
		internal UInt8ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt8ArrayDatalogRecordItem : DatalogRecordItem<byte[]>
	{
		internal UInt8ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int8ScalarDatalogRecordItem : DatalogRecordItem<sbyte>
	{
		internal Int8ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int8ArrayDatalogRecordItem : DatalogRecordItem<sbyte[]>
	{
		internal Int8ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt16ScalarDatalogRecordItem : DatalogRecordItem<ushort>
	{
		internal UInt16ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt16ArrayDatalogRecordItem : DatalogRecordItem<ushort[]>
	{
		internal UInt16ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int16ScalarDatalogRecordItem : DatalogRecordItem<short>
	{
		internal Int16ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int16ArrayDatalogRecordItem : DatalogRecordItem<short[]>
	{
		internal Int16ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt32ScalarDatalogRecordItem : DatalogRecordItem<uint>
	{
		internal UInt32ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class UInt32ArrayDatalogRecordItem : DatalogRecordItem<uint[]>
	{
		internal UInt32ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int32ScalarDatalogRecordItem : DatalogRecordItem<int>
	{
		internal Int32ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Int32ArrayDatalogRecordItem : DatalogRecordItem<int[]>
	{
		internal Int32ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Float32ScalarDatalogRecordItem : DatalogRecordItem<float>
	{
		internal Float32ScalarDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}

	public sealed class Float32ArrayDatalogRecordItem : DatalogRecordItem<float[]>
	{
		internal Float32ArrayDatalogRecordItem( IDatalogItemDescriptor descriptor ) : base( descriptor ) { }
	}
}
