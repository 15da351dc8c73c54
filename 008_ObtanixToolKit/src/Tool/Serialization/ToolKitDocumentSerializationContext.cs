// Written for this build: the ToolKit's own ToolKitDocumentSerializationContext, the context a tool document is read in, missing from the first commit.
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
