#region Using Directives


using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Resources;

#endregion

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// LECM Auxilary Knock data instance model.
    /// </summary>
    public sealed class LECMAuxKnockDataInterfaceModel : LECMDataInterface
    {
        #region Properties

        #region KnockWindowSampledSignal

        /// <summary>
        /// LECM automotive applications knock window signal vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel KnockWindowSampledSignal { get; private set; }

        #endregion

        #region KnockWindowFFT

        /// <summary>
        /// LECM automotive applications knock window fft vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel KnockWindowFFT { get; private set; }

        #endregion

        #region KnockWindowFrequencies

        /// <summary>
        /// LECM automotive applications knock window frequencies vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel KnockWindowFrequencies { get; private set; }

        #endregion

        #region KnockWindowNumberOfSamples

        /// <summary>
        /// LECM automotive applications knock window number of samples.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public Int32DataItemModel KnockWindowNumberOfSamples { get; private set; }

        #endregion

        #region KnockWindowNumberOfSaturatedSamples

        /// <summary>
        /// LECM automotive applications knock window number of saturated samples.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public Int32DataItemModel KnockWindowNumberOfSaturatedSamples { get; private set; }

        #endregion

        #region KnockWindowSensorNumber

        /// <summary>
        /// LECM automotive applications knock window sensor number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public Int32DataItemModel KnockWindowSensorNumber { get; private set; }

        #endregion

        #region KnockWindowStartAngle

        /// <summary>
        /// LECM automotive applications knock window start angle.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowStartAngle { get; private set; }

        #endregion

        #region KnockWindowStopAngle

        /// <summary>
        /// LECM automotive applications knock window stop angle.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowStopAngle { get; private set; }

        #endregion

        #region KnockWindowIntegral

        /// <summary>
        /// LECM automotive applications knock window integral.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowIntegral { get; private set; }

        #endregion

        #region KnockWindowMean

        /// <summary>
        /// LECM automotive applications knock window mean.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowMean { get; private set; }

        #endregion

        #region KnockWindowPeak

        /// <summary>
        /// LECM automotive applications knock window peak.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowPeak { get; private set; }

        #endregion

        #region KnockWindowKnockRatio

        /// <summary>
        /// LECM automotive applications knock window knock ratio.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowKnockRatio { get; private set; }

        #endregion

        #region KnockWindowKnockSaturation

        /// <summary>
        /// LECM automotive applications knock window knock saturation.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockWindowKnockSaturation { get; private set; }

        #endregion

        #region KnockWindowEventNumber

        /// <summary>
        /// LECM automotive applications knock window event number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt32DataItemModel KnockWindowEventNumber { get; private set; }

        #endregion

        #region SamplingFrequencyHz

        /// <summary>
        /// LECM automotive applications sampling frequency.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel SamplingFrequencyHz { get; private set; }

        #endregion

        #region KnockWindowSelect

        /// <summary>
        /// LECM automotive applications knock window select.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel KnockWindowSelect { get; private set; }

        #endregion

        #region WindowVisualizationState

        /// <summary>
        /// LECM automotive applications knock window visualization state.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel WindowVisualizationState { get; private set; }

        #endregion

        #region ResetWindowEventCounter

        /// <summary>
        /// LECM automotive applications reset the knock window event counter.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public BooleanDataItemModel ResetWindowEventCounter { get; private set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a LECM Auxilary Knock data interface model.
        /// </summary>
        /// <param name="connection">LECM Auxilary CAN connection.</param>
        public LECMAuxKnockDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.KnockDataInterfaceDefinition) { }

        #endregion
    }
}
