/*
 * Declares the module's identification items: the hardware major and minor bytes and the part
 * number, serial number and description strings. The constructor binds them to the main CAN
 * connection through the OS definition resource. Every item is tagged Static, and setup is left to
 * the LECMDataInterface base. Unlike the knock reference model, the class is not sealed.
 */
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public class LECMMainOSDataInterface : LECMDataInterface
    {
        #region PROPERTIES

        [DataItemProperties(DataItemValueUpdateType.Static)] public UInt8DataItemModel HardwareMajor { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public UInt8DataItemModel HardwareMinor { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel ModulePartNumber { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel ModuleSerialNumber { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel ProductPartNumber { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel ProductSerialNumber { get; private set; }
        [DataItemProperties(DataItemValueUpdateType.Static)] public StringDataItemModel ProductDescription { get; private set; }

        #endregion

        /// <summary>
        /// Takes the main CAN connection type, not the auxiliary one, and pairs it with the OS
        /// definition resource.
        /// </summary>
        public LECMMainOSDataInterface(LECMMainCANConnection connection) : base(connection, ResourceItems.MainOSDataInterfaceDefinition)
        {

        }
    }
}
