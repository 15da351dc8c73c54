/*
 * Exposes the main waveform and reference data interface of an LECM connection as typed data item
 * properties. Their layout comes from the MainWaveformAndReferenceDataInterfaceDefinition resource
 * handed to the base class.
 */
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public class LECMMainWaveformAndReferenceDataInterface : LECMDataInterface
    {
        /// <summary>
        /// Adds nothing to the base constructor; the private setters mean outside code can read the
        /// items but not replace them.
        /// </summary>
        public LECMMainWaveformAndReferenceDataInterface(LECMMainCANConnection connection) : base(connection, ResourceItems.MainWaveformAndReferenceDataInterfaceDefinition)
        { }
        
        /// <summary>
        /// The settings and axis data in this group, from the crank angle vector down to the units
        /// string, carry the Static update type.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel CrankAngle { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public BooleanDataItemModel State { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8DataItemModel WaveformSensorSelect { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8DataItemModel ReferenceSensorSelect { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public BooleanDataItemModel VisualizationReset { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public BooleanDataItemModel AutoSelectSensor { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel WaveformUnits { get; private set; }

        /// <summary>
        /// From here on, the sample vectors, sensor statuses and waveform counter carry the Dynamic
        /// update type instead.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel Waveform { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel ReferenceWaveform { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt8DataItemModel WaveformSensorStatus { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt8DataItemModel ReferenceSensorStatus { get; private set; }

        /// <summary>
        /// WaveformNumber is the only 32-bit unsigned item here; the other numeric scalars are
        /// 8-bit.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt32DataItemModel WaveformNumber { get; private set; }
    }
}
