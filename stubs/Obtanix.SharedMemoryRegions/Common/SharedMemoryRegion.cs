// Stand-in for Obtanix.SharedMemoryRegions.Common's region type: one region of the region definition
// file, its number and the layout of its variables.

using System.Collections.Generic;

namespace Obtanix.SharedMemoryRegions.Common
{
	/// <summary>
	/// A shared memory region as defined in the region definition file.
	/// </summary>
	public sealed class SharedMemoryRegion
	{
		public SharedMemoryRegion( int regionNumber, IList<SharedMemoryRegionVariable> variables )
		{
			RegionNumber = regionNumber;
			Variables = variables;
			foreach( var variable in variables )
				Size = System.Math.Max( Size, variable.Offset + variable.Size );
		}

		public int RegionNumber { get; }

		/// <summary>
		/// Number of bytes the region holds.
		/// </summary>
		public int Size { get; }

		/// <summary>
		/// The region's variables in the order they are laid out.
		/// </summary>
		public IList<SharedMemoryRegionVariable> Variables { get; }
	}
}
