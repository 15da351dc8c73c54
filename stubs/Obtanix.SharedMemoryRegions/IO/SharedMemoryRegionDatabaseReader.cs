// Stand-in for Obtanix.SharedMemoryRegions.IO.SharedMemoryRegionDatabaseReader: reads the region
// definition file. Format (XML):
//   <SharedMemoryRegions>
//     <Region Number="65">
//       <Variable Name="SOC" Type="Float32" />            Type: a SharedMemoryRegionDataType name
//       <Variable Name="KnockData" Type="UInt32" Length="8" />   Length: element count, default 1
//     </Region>
//   </SharedMemoryRegions>
// A region's variables are packed in the order listed, without gaps.

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Obtanix.SharedMemoryRegions.Common;

namespace Obtanix.SharedMemoryRegions.IO
{
	/// <summary>
	/// Reads the shared memory regions defined in a region definition stream.
	/// </summary>
	public sealed class SharedMemoryRegionDatabaseReader
	{
		private readonly List<SharedMemoryRegion> mRegions = new List<SharedMemoryRegion>();

		public SharedMemoryRegionDatabaseReader( Stream stream )
		{
			var document = XDocument.Load( stream );
			foreach( var region in document.Root.Elements( "Region" ) )
			{
				var variables = new List<SharedMemoryRegionVariable>();
				int offset = 0;
				foreach( var element in region.Elements( "Variable" ) )
				{
					var type = (SharedMemoryRegionDataType)Enum.Parse( typeof( SharedMemoryRegionDataType ), (string)element.Attribute( "Type" ) );
					var variable = new SharedMemoryRegionVariable( (string)element.Attribute( "Name" ), type, (int?)element.Attribute( "Length" ) ?? 1, offset );
					variables.Add( variable );
					offset += variable.Size;
				}
				mRegions.Add( new SharedMemoryRegion( (int)region.Attribute( "Number" ), variables ) );
			}
		}

		public IEnumerable<SharedMemoryRegion> Regions
		{
			get { return mRegions; }
		}
	}
}
