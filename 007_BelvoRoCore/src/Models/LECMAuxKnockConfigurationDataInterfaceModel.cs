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
    public sealed class LECMAuxKnockConfigurationDataInterfaceModel : LECMDataInterface
    {
        #region Properties

        #region KnockSpectrumViewStartFrequency

        /// <summary>
        /// LECM automotive applications knock spectrum view start frequency.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatDataItemModel KnockSpectrumViewStartFrequency { get; private set; }

        #endregion

        #region KnockSpectrumNumberOfBands

        /// <summary>
        /// LECM automotive applications knock spectrum number of bands
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public UInt8DataItemModel KnockSpectrumNumberOfBands { get; private set; }

        #endregion

        #region KnockSpectrumBand1

        /// <summary>
        /// LECM automotive applications knock spectrum band 1 lower and upper frequencies.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatVectorDataItemModel KnockSpectrumBand1 { get; private set; }

        #endregion

        #region KnockSpectrumBand2

        /// <summary>
        /// LECM automotive applications knock spectrum band 2 lower and upper frequencies.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatVectorDataItemModel KnockSpectrumBand2 { get; private set; }

        #endregion

        #region KnockSpectrumBand3

        /// <summary>
        /// LECM automotive applications knock spectrum band 3 lower and upper frequencies.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatVectorDataItemModel KnockSpectrumBand3 { get; private set; }

        #endregion

        #region KnockSpectrumBand4

        /// <summary>
        /// LECM automotive applications knock spectrum band 4 lower and upper frequencies.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatVectorDataItemModel KnockSpectrumBand4 { get; private set; }

        #endregion

        #region KnockSpectrumBand5

        /// <summary>
        /// LECM automotive applications knock spectrum band 5 lower and upper frequencies.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Dynamic, true, true, false)]
        public FloatVectorDataItemModel KnockSpectrumBand5 { get; private set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a LECM Auxilary Knock configuration data interface model.
        /// </summary>
        /// <param name="connection">LECM Auxilary CAN connection.</param>
        public LECMAuxKnockConfigurationDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.KnockConfigurationDataInterfaceDefinition) { }

        #endregion
    }
}
