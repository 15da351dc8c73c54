using Obtanix.DataAccess.Serialization;

namespace Obtanix.ToolKit.Tool.Serialization
{
    /// <summary>
    /// A document serialization context that also carries the reader for older picture layouts.
    /// </summary>
    public class ToolKitDocumentSerializationContext : DocumentSerializationContext
    {
        public ToolKitDocumentSerializationContext(int version, ILegacyUIDeserializer legacyUIDeserializer) : base(version)
        {
            LegacyUIDeserializer = legacyUIDeserializer;
        }

        public ILegacyUIDeserializer LegacyUIDeserializer { get; }
    }
}
