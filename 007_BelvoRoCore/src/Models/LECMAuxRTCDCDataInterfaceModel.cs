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
    public sealed class LECMAuxRTCDCDataInterfaceModel : LECMDataInterface
    {
        #region Properties

        #region Bore

        /// <summary>
        /// LECM Auxilary RTCDC application bore.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatDataItemModel Bore { get; private set; }

        #endregion

        #region Stroke

        /// <summary>
        /// LECM Auxilary RTCDC application stroke.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatDataItemModel Stroke { get; private set; }

        #endregion

        #region CompressionRatio

        /// <summary>
        /// LECM Auxilary RTCDC application compression ratio.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatDataItemModel CompressionRatio { get; private set; }

        #endregion

        #region ConnectingRod

        /// <summary>
        /// LECM Auxilary RTCDC application connecting rod.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatDataItemModel ConnectingRod { get; private set; }

        #endregion

        #region FullCycleVectorLength

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle vector length.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public Int32DataItemModel FullCycleVectorLength { get; private set; }

        #endregion

        #region MotoredPressureVectorLength

        /// <summary>
        /// LECM Auxilary RTCDC application motored pressure vector length.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public Int32DataItemModel MotoredPressureVectorLength { get; private set; }

        #endregion

        #region HeatReleaseVectorLength

        /// <summary>
        /// LECM Auxilary RTCDC application heat relase vector length.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public Int32DataItemModel HeatReleaseVectorLength { get; private set; }

        #endregion

        #region MotoredPressureCrankAngleVectorOffset

        /// <summary>
        /// LECM Auxilary RTCDC application motored pressure crank angle vector offset.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public Int32DataItemModel MotoredPressureCrankAngleVectorOffset { get; private set; }

        #endregion

        #region HeatReleaseCrankAngleVectorOffset

        /// <summary>
        /// LECM Auxilary RTCDC application heat relase crank angle vector offset.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public Int32DataItemModel HeatReleaseCrankAngleVectorOffset { get; private set; }

        #endregion

        #region FullCycleCrankAngleVector

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle crank angle vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel FullCycleCrankAngleVector { get; private set; }

        #endregion

        #region MotoredPressureCrankAngleVector

        /// <summary>
        /// LECM Auxilary RTCDC application motored pressure crank angle vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel MotoredPressureCrankAngleVector { get; private set; }

        #endregion

        #region HeatReleaseCrankAngleVector

        /// <summary>
        /// LECM Auxilary RTCDC application heat release crank angle vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel HeatReleaseCrankAngleVector { get; private set; }

        #endregion

        #region CylinderToVolumeMap

        /// <summary>
        /// LECM Auxilary RTCDC application cylinder to volume map.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8VectorDataItemModel CylinderToVolumeMap { get; private set; }

        #endregion

        #region FullCycleVolumeVectorA

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle volume vector A.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel FullCycleVolumeVectorA { get; private set; }

        #endregion

        #region FullCycleVolumeVectorB

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle volume vector B.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, true)]
        public FloatVectorDataItemModel FullCycleVolumeVectorB { get; private set; }

        #endregion

        #region FullCycleVolumeVectorC

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle volume vector C.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, true)]
        public FloatVectorDataItemModel FullCycleVolumeVectorC { get; private set; }

        #endregion

        #region FullCycleCylinderPressureVector

        /// <summary>
        /// LECM Auxilary RTCDC application full cycle cylinder pressure vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel FullCycleCylinderPressureVector { get; private set; }

        #endregion

        #region MotoredPressureVector

        /// <summary>
        /// LECM Auxilary RTCDC application motored pressure vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel MotoredPressureVector { get; private set; }

        #endregion

        #region HeatReleaseVector

        /// <summary>
        /// LECM Auxilary RTCDC application heat release vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel HeatReleaseVector { get; private set; }

        #endregion

        #region IntegratedHeatReleaseVector

        /// <summary>
        /// LECM Auxilary RTCDC application integrated heat release vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel IntegratedHeatReleaseVector { get; private set; }

        #endregion

        #region NormalizedHeatReleaseVector

        /// <summary>
        /// LECM Auxilary RTCDC application normalized heat release vector.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatVectorDataItemModel NormalizedHeatReleaseVector { get; private set; }

        #endregion

        #region MotoredPegAngle

        /// <summary>
        /// LECM Auxilary RTCDC application motored peg angle.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatDataItemModel MotoredPegAngle { get; private set; }

        #endregion

        #region MAP

        /// <summary>
        /// LECM Auxilary RTCDC application MAP.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel MAP { get; private set; }

        #endregion

        #region SOC

        /// <summary>
        /// LECM Auxilary RTCDC application SOC.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel SOC { get; private set; }

        #endregion

        #region CA10

        /// <summary>
        /// LECM Auxilary RTCDC application CA10.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CA10 { get; private set; }

        #endregion

        #region CAx1

        /// <summary>
        /// LECM Auxilary RTCDC application CAx1.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CAx1 { get; private set; }

        #endregion

        #region CA50

        /// <summary>
        /// LECM Auxilary RTCDC application CA50.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CA50 { get; private set; }

        #endregion

        #region CAx2

        /// <summary>
        /// LECM Auxilary RTCDC application CAx2.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CAx2 { get; private set; }

        #endregion

        #region CA90

        /// <summary>
        /// LECM Auxilary RTCDC application CA90.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CA90 { get; private set; }

        #endregion

        #region BurnDuration

        /// <summary>
        /// LECM Auxilary RTCDC application burn duration.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel BurnDuration { get; private set; }

        #endregion

        #region PeakPressureCrankAngle

        /// <summary>
        /// LECM Auxilary RTCDC application peak pressure crank angle.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel PeakPressureCrankAngle { get; private set; }

        #endregion

        #region PeakPressure

        /// <summary>
        /// LECM Auxilary RTCDC application peak pressure.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel PeakPressure { get; private set; }

        #endregion

        #region RateOfPressureRise

        /// <summary>
        /// LECM Auxilary RTCDC application rate of pressure rise.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel RateOfPressureRise { get; private set; }

        #endregion

        #region PMEP

        /// <summary>
        /// LECM Auxilary RTCDC application PMEP.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel PMEP { get; private set; }

        #endregion

        #region IMEPNet

        /// <summary>
        /// LECM Auxilary RTCDC application IMEP net.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel IMEPNet { get; private set; }

        #endregion

        #region IMEPGross

        /// <summary>
        /// LECM Auxilary RTCDC application IMEP gross.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel IMEPGross { get; private set; }

        #endregion

        #region HRRMax

        /// <summary>
        /// LECM Auxilary RTCDC application HRR max.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel HRRMax { get; private set; }

        #endregion

        #region HRRMaxCrankAngle

        /// <summary>
        /// LECM Auxilary RTCDC application HRR max crank angle.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel HRRMaxCrankAngle { get; private set; }

        #endregion

        #region CumulativeHR

        /// <summary>
        /// LECM Auxilary RTCDC application cumulative HR.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CumulativeHR { get; private set; }

        #endregion

        #region CompressionGamma

        /// <summary>
        /// LECM Auxilary RTCDC application compression gamma.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CompressionGamma { get; private set; }

        #endregion

        #region ExpansionGamma

        /// <summary>
        /// LECM Auxilary RTCDC application expansion gamma.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel ExpansionGamma { get; private set; }

        #endregion

        #region KnockIntensity

        /// <summary>
        /// LECM Auxilary RTCDC application knock intensity.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockIntensity { get; private set; }

        #endregion

        #region KnockMaxPressure

        /// <summary>
        /// LECM Auxilary RTCDC application knock max pressure.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockMaxPressure { get; private set; }

        #endregion

        #region KnockMaxRipple

        /// <summary>
        /// LECM Auxilary RTCDC application knock max ripple.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockMaxRipple { get; private set; }

        #endregion

        #region KnockRippleSum

        /// <summary>
        /// LECM Auxilary RTCDC application knock ripple sum.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel KnockRippleSum { get; private set; }

        #endregion

        #region CombustionIntensity

        /// <summary>
        /// LECM Auxilary RTCDC application combustion intensity.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel CombustionIntensity { get; private set; }

        #endregion

        #region HRSlopeChange

        /// <summary>
        /// LECM Auxilary RTCDC application HR slope change.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel HRSlopeChange { get; private set; }

        #endregion

        #region MisfireStatus

        /// <summary>
        /// LECM Auxilary RTCDC application misfire status.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel MisfireStatus { get; private set; }

        #endregion

        #region LatefireStatus

        /// <summary>
        /// LECM Auxilary RTCDC application latefire status.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public FloatDataItemModel LatefireStatus { get; private set; }

        #endregion

        #region CompressionGammaPin1Index

        /// <summary>
        /// LECM Auxilary RTCDC application compression gamma pin 1 index.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel CompressionGammaPin1Index { get; private set; }

        #endregion

        #region CompressionGammaPin2Index

        /// <summary>
        /// LECM Auxilary RTCDC application compression gamma pin 2 index.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel CompressionGammaPin2Index { get; private set; }

        #endregion

        #region CombustionGammaPin1Index

        /// <summary>
        /// LECM Auxilary RTCDC application combustion gamma pin 1 index.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel CombustionGammaPin1Index { get; private set; }

        #endregion

        #region CombustionGammaPin2Index

        /// <summary>
        /// LECM Auxilary RTCDC application combustion gamma pin 2 index.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel CombustionGammaPin2Index { get; private set; }

        #endregion

        #region AverageSpeed

        /// <summary>
        /// LECM Auxilary RTCDC application average speed.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatDataItemModel AverageSpeed { get; private set; }

        #endregion

        #region CycleCounter

        /// <summary>
        /// LECM Auxilary RTCDC application cycle counter.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt32DataItemModel CycleCounter { get; private set; }

        #endregion

        #region CycleNumber

        /// <summary>
        /// LECM Auxilary RTCDC application cycle number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, false, false)]
        public UInt32DataItemModel CycleNumber { get; private set; }

        #endregion

        #region CombustionMetricConditonal

        /// <summary>
        /// LECM Auxilary RTCDC application combustion metric conditional.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public UInt8DataItemModel CombustionMetricConditonal { get; private set; }

        #endregion

        #region CombustionMetricConditonalValue

        /// <summary>
        /// LECM Auxilary RTCDC application combustion metric conditional value.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatDataItemModel CombustionMetricConditonalValue { get; private set; }

        #endregion

        #region CylinderSelect

        /// <summary>
        /// LECM Auxilary RTCDC application cylinder select.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel CylinderSelect { get; private set; }

        #endregion

        #region ResetCycleCounter

        /// <summary>
        /// LECM Auxilary RTCDC application reset cycle counter.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel ResetCycleCounter { get; private set; }

        #endregion

        #region VisualizationState

        /// <summary>
        /// LECM Auxilary RTCDC application visualization state.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public Int32DataItemModel VisualizationState { get; private set; }

        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a LECM Auxilary RTCDC data interface model.
        /// </summary>
        /// <param name="connection">LECM Auxilary CAN connection.</param>
        public LECMAuxRTCDCDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.RTCDCDataInterfaceDefinition) { }

        #endregion
    }
}
