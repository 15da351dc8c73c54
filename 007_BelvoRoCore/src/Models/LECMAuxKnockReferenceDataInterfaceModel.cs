/*
 * Declares the typed data items of a knock reference window, such as the sampled signal, FFT,
 * frequencies, sample counts, angles, saturation, integral, mean, peak and event number. The class
 * binds them to an auxiliary CAN connection. It adds no behaviour of its own: the constructor
 * hands the connection and the knock reference definition resource to LECMDataInterface. Every
 * property has a private setter and is assigned nowhere in this class. Each property is tagged
 * Dynamic through DataItemPropertiesAttribute.
 */
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public sealed class LECMAuxKnockReferenceDataInterfaceModel : LECMDataInterface
    {
        #region PROPERTIES

        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatVectorDataItemModel KnockReferenceWindowSampledSignal { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatVectorDataItemModel KnockReferenceWindowFFT { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatVectorDataItemModel KnockReferenceWindowFrequencies { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public Int32DataItemModel KnockReferenceWindowNumberOfSamples { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public Int32DataItemModel KnockReferenceWindowNumberOfSaturatedSamples { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public Int32DataItemModel KnockReferenceWindowSensorNumber { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowStartAngle { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowStopAngle { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowSaturation { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowIntegral { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowMean { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public FloatDataItemModel KnockReferenceWindowPeak { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic)] public UInt32DataItemModel KnockReferenceWindowEventNumber { get; private set; }

        /// <summary>
        /// These three items differ from those above only by the three extra attribute arguments.
        /// An item added to this group should carry the same arguments to be treated alike.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)] public Int32DataItemModel KnockReferenceWindowSelect { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)] public Int32DataItemModel ReferenceWindowVisualizationState { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)] public BooleanDataItemModel ResetReferenceWindowEventCounter { get; private set; }

        #endregion

        /// <summary>
        /// The body is empty, so all setup depends on the base constructor and on the resource
        /// definition passed to it.
        /// </summary>
        public LECMAuxKnockReferenceDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.KnockReferenceDataInterfaceDefinition)
        {

        }
    }
}
