#region Using Directives


using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Resources;

#endregion

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// LECM Auxilary data instance model.
    /// </summary>
    public sealed class LECMAuxRTCDCDemoDataInterfaceModel : LECMDataInterface
    {
        #region Properties

        #region FullCycleCrankAngleVector

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle crankangle vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel FullCycleCrankAngleVector { get; private set; }

        #endregion

        #region ADCVector

        /// <summary>
        /// LECM Auxilary RTCDC application ADC vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, true, false)]
        public UInt16VectorDataItemModel ADCVector { get; private set; }

        #endregion

        #region EnableDemoMode

        /// <summary>
        /// LECM Auxilary RTCDC application enable demo mode.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public BooleanDataItemModel EnableDemoMode { get; private set; }

        #endregion

        #region ResetDemoModeWatchdog

        /// <summary>
        /// LECM Auxilary RTCDC application reset the demo mode watchdog.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public BooleanDataItemModel ResetDemoModeWatchdog { get; private set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a LECM Auxilary RTCDC data interface model.
        /// </summary>
        /// <param name="connection">LECM Auxilary CAN connection.</param>
        public LECMAuxRTCDCDemoDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.RTCDCDemoDataInterfaceDefinition) { }

        #endregion
    }
}
