// Stand-in for Obtanix.SharedMemoryRegions.Common: one variable of a region's layout (name, element
// type, element count, byte offset), read from the bytes of a received region.

using System;

namespace Obtanix.SharedMemoryRegions.Common
{
	/// <summary>
	/// Element types a region variable can have.
	/// </summary>
	public enum SharedMemoryRegionDataType
	{
		UInt8,
		Int8,
		UInt16,
		Int16,
		UInt32,
		Int32,
		Float32
	}

	/// <summary>
	/// A variable of a shared memory region: Length elements of Type, starting at Offset.
	/// </summary>
	public sealed class SharedMemoryRegionVariable
	{
		public SharedMemoryRegionVariable( string name, SharedMemoryRegionDataType type, int length, int offset )
		{
			Name = name;
			Type = type;
			Length = length;
			Offset = offset;
		}

		public string Name { get; }

		public SharedMemoryRegionDataType Type { get; }

		public int Length { get; }

		public int Offset { get; }

		public int ElementSize
		{
			get
			{
				switch( Type )
				{
					case SharedMemoryRegionDataType.UInt8:
					case SharedMemoryRegionDataType.Int8: return 1;
					case SharedMemoryRegionDataType.UInt16:
					case SharedMemoryRegionDataType.Int16: return 2;
					default: return 4;
				}
			}
		}

		public int Size
		{
			get { return ElementSize * Length; }
		}

		/// <summary>
		/// Reads element index of this variable from the bytes of a region (little-endian).
		/// </summary>
		public double GetValue( byte[] regionData, int index = 0 )
		{
			if( index < 0 || index >= Length )
				throw new ArgumentOutOfRangeException( nameof( index ) );

			int offset = Offset + index * ElementSize;
			switch( Type )
			{
				case SharedMemoryRegionDataType.UInt8: return regionData[offset];
				case SharedMemoryRegionDataType.Int8: return (sbyte)regionData[offset];
				case SharedMemoryRegionDataType.UInt16: return BitConverter.ToUInt16( regionData, offset );
				case SharedMemoryRegionDataType.Int16: return BitConverter.ToInt16( regionData, offset );
				case SharedMemoryRegionDataType.UInt32: return BitConverter.ToUInt32( regionData, offset );
				case SharedMemoryRegionDataType.Int32: return BitConverter.ToInt32( regionData, offset );
				default: return BitConverter.ToSingle( regionData, offset );
			}
		}
	}
}
