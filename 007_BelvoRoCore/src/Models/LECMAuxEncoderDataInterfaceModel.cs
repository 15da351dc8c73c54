/*
 * Binds the encoder data interface definition resource to an LECM Aux CAN connection and exposes a
 * single float data item, AverageSpeed.
 */
using BelvoRo.Core.ViewModels;
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
	public sealed class LECMAuxEncoderDataInterfaceModel : LECMDataInterface
	{
		#region LECM DataItems

		/// <summary>
		/// Marked as dynamically updated and left out of broadcast updates.
		/// </summary>
		[DataItemProperties( DataItemValueUpdateType.Dynamic, dontSendOnBroadcastUpdate: true )]
		public FloatDataItemModel AverageSpeed
		{
			get;
			private set;
		}
	
		#endregion
		#region Constructors

		public LECMAuxEncoderDataInterfaceModel( LECMAuxCANConnectionModel connection )
			: base( connection, ResourceItems.EncoderDataInterfaceDefinition )
		{
		}

		#endregion
	}
}
