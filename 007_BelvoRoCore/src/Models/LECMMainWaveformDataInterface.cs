/*
 * Declares waveform data items for the main CAN connection and passes the connection and the
 * waveform definition resource to LECMDataInterface. The class splits its items into two groups.
 * Five are tagged Static: crank angle, state, sensor select, visualization reset and units. Three
 * are tagged Dynamic: the waveform itself, sensor status and waveform number.
 */
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public class LECMMainWaveformDataInterface : LECMDataInterface
    {
        #region PROPERTIES

        [DataItemProperties(DataItemValueUpdateType.Static)] public FloatVectorDataItemModel CrankAngle { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public BooleanDataItemModel State { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public UInt8DataItemModel SensorSelect { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public BooleanDataItemModel VisualizationReset { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel WaveformUnits { get; private set; }

        /// <summary>
        /// From here on the items are tagged Dynamic, not Static like the group above.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatVectorDataItemModel Waveform { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public UInt8DataItemModel SensorStatus { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public UInt32DataItemModel WaveformNumber { get; private set; }

        #endregion

        public LECMMainWaveformDataInterface(LECMMainCANConnection connection) : base(connection, ResourceItems.MainWaveformDataInterfaceDefinition)
        {

        }
    }
}
