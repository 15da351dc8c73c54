/*
 * Holds the engine configuration data items for one LECM Aux connection: the cylinder count and a
 * TDC angle vector. It keeps a list of cylinder view models in step with that count. The
 * constructor seeds the list with cylinder 0 and subscribes to Initialized. Only after that event
 * is a change handler attached to NumberOfCylinders. Each change rebuilds the list and raises
 * SupportedCylindersChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using BelvoRo.Core.ViewModels;
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
	public sealed class LECMAuxEngineConfigurationDataInterfaceModel : LECMDataInterface
	{
		#region Events

		/// <summary>
		/// Occurs when the supported cylinders collection is updated. 
		/// </summary>
		public event EventHandler<EventArgs> SupportedCylindersChanged;

		#endregion
		#region Instance Members

		private ObservableCollection<CylinderViewModel> mSupportedCylinders;

		public IEnumerable<CylinderViewModel> SupportedCylinders
		{
			get { return mSupportedCylinders; }
		}

		#endregion
		#region LECM DataItems

		[DataItemProperties( DataItemValueUpdateType.Static, dontSendOnBroadcastUpdate: true )]
		public UInt32DataItemModel NumberOfCylinders
		{
			get;
			private set;
		}

		[DataItemProperties( DataItemValueUpdateType.Static, dontSendOnBroadcastUpdate: true )]
		public FloatVectorDataItemModel CylinderTDCAngleMap
		{
			get;
			private set;
		}
	
		#endregion
		#region Constructors

		public LECMAuxEngineConfigurationDataInterfaceModel( LECMAuxCANConnectionModel connection )
			: base( connection, ResourceItems.EngineConfigurationDataInterfaceDefinition )
		{
			// Add this first cylinder stage
			mSupportedCylinders = new ObservableCollection<CylinderViewModel>();
			// Entry 0 is present before any cylinder count arrives, and every rebuild starts at 0
			// as well.
			mSupportedCylinders.Add( new CylinderViewModel( 0 ) );
			Initialized += this.OnDataInterfaceInitialized;
		}

		#endregion
		#region Queries

		public bool GetCylinderAngleOffset( int cylinder, out float offset )
		{
			offset = 0.0f;

			// Cylinder numbers are 1-based and limited to 1..20. Cylinder 0, 21 or a missing or
			// invalid map leaves offset at 0 and returns false.
			if ( cylinder > 0 && cylinder < 21 && CylinderTDCAngleMap != null && CylinderTDCAngleMap.IsDataValid )
			{
				// Make sure the Cylinder Map has 20 values in it or we cannot continue.
				if ( CylinderTDCAngleMap.Dimensions.TotalNumberOfElements == 20 )
				{
					// The map is indexed from 0, so cylinder 3 reads element 2.
					offset = CylinderTDCAngleMap.ElementAt( cylinder - 1 );
					return true;
				}
			}

			return false;
		}

		#endregion
		#region Event handlers

		private void OnDataInterfaceInitialized( object sender, EventArgs e )
		{
			// The handler is attached only once Initialized has fired, so count changes before
			// that do not rebuild the list.
			this.NumberOfCylinders.PropertyChanged += this.OnNumberOfCylindersPropertyChanged;
		}

		private void OnNumberOfCylindersPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			mSupportedCylinders.Clear();
			// The bound is inclusive, so the list holds count + 1 entries. For example, a count of
			// 4 yields view models 0, 1, 2, 3 and 4.
			for ( uint i = 0; i <= NumberOfCylinders.Value.ToUInt32( null ); ++i )
			{
				mSupportedCylinders.Add( new CylinderViewModel( (int)i ) );
			}
			// The delegate is copied to a local so the null check and the call use the same
			// handler list.
			var handler = this.SupportedCylindersChanged;
			if ( handler != null )
				handler( this, EventArgs.Empty );
		}

		#endregion
	}
}
