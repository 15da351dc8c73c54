/*
 * Builds and holds the shared memory region consumers and per-channel CAN connections for the LECM
 * Aux platform. The constructor creates three empty lists and then calls Initialize, which reads
 * region definitions from an embedded resource. It wraps the matching regions in cylinder cyclic
 * and knock ratio data interfaces, each with a 5000 timeout and enabled. It then creates one CAN
 * connection per available channel. Every connection is handed the same consumer objects from both
 * lists.
 */
using System.Collections.Generic;
using System.Linq;

using Obtanix.SharedMemoryRegions.Common;
using Obtanix.SharedMemoryRegions.IO;
using Obtanix.SharedMemoryRegions.Network;
using BelvoRo.Core.ViewModels;
using BelvoRo.Core.Resources;
using MotoSim.Core.CAN;

namespace BelvoRo.Core.Models
{
	/// <summary>
	/// Class that holds and monitors the shared memory region data interfaces used for the LECM Aux Platform.
	/// </summary>
	public sealed class LECMAuxCANMonitor
	{
		#region Constants

		/// <summary>
		/// Initialize takes the 20 region numbers starting here, 65 through 84, with an exclusive
		/// upper bound.
		/// </summary>
		private const int CYLINDERCYCLIC_BASE_REGION_NUMBER = 65;
		/// <summary>
		/// Initialize takes region numbers 35, 36 and 37, because its upper bound of base + 2 is
		/// inclusive, unlike the cylinder cyclic filter.
		/// </summary>
		private const int KNOCKRATIO_BASE_REGION_NUMBER = 35;

		#endregion
		#region Instance members

		private List<RTCDCCylinderCyclicRegionDataInterface> mRTCDCCylinderCyclicDataInterfaces;
		private List<SharedMemoryRegionCANConnectionViewModel> mConnections;
		private List<KnockCylinderIntensityRegionDataInterface> mKnockRatioDataInterfaces;

		/// <summary>
		/// Get the list of CylinderCyclic Data interfaces created for this platform.
		/// </summary>
		public IEnumerable<RTCDCCylinderCyclicRegionDataInterface> RTCDCCylinderCyclicDataInterfaces
		{
			get
			{
				return mRTCDCCylinderCyclicDataInterfaces;
			}
		}

		/// <summary>
		/// Get list of CAN Connections established for this platform.
		/// </summary>
		public IEnumerable<SharedMemoryRegionCANConnectionViewModel> Connections
		{
			get
			{
				return mConnections;
			}
		}

		/// <summary>
		/// Get the list of KnockRatio Data interfaces created for this platform.
		/// </summary>
		public IEnumerable<KnockCylinderIntensityRegionDataInterface> KnockCylinderIntensityDataInterfaces
		{
			get
			{
				return mKnockRatioDataInterfaces;
			}
		}

		#endregion
		#region Constructor

		/// <summary>
		/// Instantiate a new BelvoRo.Core.Models.LECMAuxCANMonitor instance.
		/// </summary>
		public LECMAuxCANMonitor()
		{
			// The lists must exist before Initialize runs, since it only appends to them.
			mRTCDCCylinderCyclicDataInterfaces = new List<RTCDCCylinderCyclicRegionDataInterface>();
			mKnockRatioDataInterfaces = new List<KnockCylinderIntensityRegionDataInterface>();
			mConnections = new List<SharedMemoryRegionCANConnectionViewModel>();
			Initialize();
		}

		#endregion
		#region Initializer

		private void Initialize()
		{
			// All region definitions come from the embedded Aux platform resource; the filters
			// below pick the subsets this monitor uses.
			var db = new SharedMemoryRegionDatabaseReader( LECMAuxResourceManager.GetResourceStream( ResourceItems.AuxPlatformSharedMemoryRegionsDataInterfaceDefinitions ) );

			// A region numbered 84 passes (84 < 85), while 85 does not.
			foreach( var region in db.Regions.Where( x => x.RegionNumber >= CYLINDERCYCLIC_BASE_REGION_NUMBER && x.RegionNumber < CYLINDERCYCLIC_BASE_REGION_NUMBER + 20 ) )
				mRTCDCCylinderCyclicDataInterfaces.Add( new RTCDCCylinderCyclicRegionDataInterface( new SharedMemoryRegionConsumer( region ) { Timeout = 5000, IsEnabled = true } ) );			
				
			// Each knock ratio interface also receives its region number, 35 to 37, alongside the
			// consumer.
			foreach ( var region in db.Regions.Where( x => x.RegionNumber >= KNOCKRATIO_BASE_REGION_NUMBER && x.RegionNumber <= KNOCKRATIO_BASE_REGION_NUMBER+2 ) )
				mKnockRatioDataInterfaces.Add( new KnockCylinderIntensityRegionDataInterface( new SharedMemoryRegionConsumer( region ) { Timeout = 5000, IsEnabled = true }, region.RegionNumber ) );


			// With no available channels, Connections stays empty while both data interface lists
			// are still filled.
			foreach ( string channel in CANExtensions.GetAvailableCANChannels() )
			{
				// The connection is created with InitializeAccess set to false.
				var connection = new SharedMemoryRegionCANConnection() { Channel = channel, InitializeAccess = false };
				// The cylinder cyclic consumers are added first, then the knock ratio consumers,
				// on every channel's connection.
				connection.AddRegion( mRTCDCCylinderCyclicDataInterfaces.Select( x => x.Consumer ).ToArray() );
				connection.AddRegion( mKnockRatioDataInterfaces.Select( x => x.Consumer ).ToArray() );
				mConnections.Add( new SharedMemoryRegionCANConnectionViewModel( connection ) );
			}
		}

		#endregion
	}
}
