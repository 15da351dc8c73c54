/*
 * Exposes the volume vectors of the main waveform interface and works out their units text.
 * Whenever the interface changes, it looks up the VolumeVectors variable on the connection and
 * takes the units of its conversion method, falling back to dm3.
 */
using System;
using BelvoRo.Core.Attributes;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Resources;

namespace BelvoRo.Core.Models
{
    public class LECMMainWaveformVolumeDataInterface : LECMDataInterface
    {
        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public FloatVectorDataItemModel VolumeVectors { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt8VectorDataItemModel SensorToVolumeVectorMap { get; private set; }

        [DataItemProperties(DataItemValueUpdateType.Static, true, false, false)]
        public UInt16DataItemModel VolumeVectorLength { get; private set; }

        /// <summary>
        /// Carries no data item attribute and is null until something sets it, such as
        /// OnInterfaceChanged.
        /// </summary>
        public string VolumeUnits { get; internal set; }

        public LECMMainWaveformVolumeDataInterface(LECMMainCANConnection connection) : base(connection, ResourceItems.MainVolumeDataInterfaceDefinition)
        {
            this.InterfaceChanged += this.OnInterfaceChanged;
        }

        private void OnInterfaceChanged(object sender, EventArgs e)
        {
            // The lookup key must match the VolumeVectors property name; its ECUName is what the
            // connection resolves.
            DataItemMetadata metadata = this.DataInterfaceDefinition.GetMetadataForDataItem("VolumeVectors");

            MotoSim.Protocols.Xcp.Interfaces.IXCPVariable var;
            MotoSim.Protocols.Xcp.CompuMethod cm;
            if (this.Connection.TryGetVariable(metadata.ECUName, out var))
            {
                // dm3 is also used when there is no device or the variable's conversion is not in
                // its compute methods.
                if (this.Connection.Device != null && this.Connection.Device.Parent.Device.ComputeMethods.TryGetValue(var.Conversion, out cm))
                {
                    this.VolumeUnits = cm.Units;
                }
                else
                {
                    this.VolumeUnits = "dm3";
                }
            }
            else
            {
                this.VolumeUnits = "dm3";
            }
        }
    }
}
