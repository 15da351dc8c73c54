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
    public sealed class LECMAuxOSDataInterfaceModel : LECMDataInterface
    {
        #region Properties

        #region HardwareMajor

        /// <summary>
        /// LECM auxilary application OS hardware major version.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8DataItemModel HardwareMajor { get; private set; }

        #endregion

        #region HardwareMinor

        /// <summary>
        /// LECM auxilary application OS hardware minor version.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8DataItemModel HardwareMinor { get; private set; }

        #endregion

        #region ModulePartNumber

        /// <summary>
        /// LECM auxilary application OS part number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel ModulePartNumber { get; private set; }

        #endregion

        #region ModuleSerialNumber

        /// <summary>
        /// LECM auxilary application OS serial number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel ModuleSerialNumber { get; private set; }

        #endregion

        #region ProductPartNumber

        /// <summary>
        /// LECM auxilary application product part number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel ProductPartNumber { get; private set; }

        #endregion

        #region ProductSerialNumber

        /// <summary>
        /// LECM auxilary application product serial number.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel ProductSerialNumber { get; private set; }

        #endregion

        #region ProductDescription

        /// <summary>
        /// LECM auxilary application product description.
        /// </summary>
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public StringDataItemModel ProductDescription { get; private set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a LECM Auxilary OS data interface model.
        /// </summary>
        /// <param name="connection">LECM Auxilary CAN connection.</param>
        public LECMAuxOSDataInterfaceModel(LECMAuxCANConnectionModel connection) : base(connection, ResourceItems.AuxOSDataInterfaceDefinition) { }

        #endregion
    }
}
