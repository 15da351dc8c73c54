/*
 * Contract for reading images out of legacy serialized UI data. It exposes an image repository and
 * reads one named image from a SerializationInfo. For a switchable image descriptor, it delivers
 * the name-to-image map through a setter callback instead of returning it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obtanix.DataAccess.Serialization;
using Obtanix.ToolKit.ImageRepresentations;

namespace Obtanix.ToolKit.Tool.Serialization
{
public interface ILegacyUIDeserializer
{
    ImageRepository ImageRepository { get; }
    SerializableImage DeserializeImage(string name, SerializationInfo info, DocumentSerializationContext tdsContext);
    void DeserializeSwitchableImageImages(SwitchableImageDescriptor descriptor, Action<Dictionary<string, SerializableImage>> setImages, SerializationInfo info, DocumentSerializationContext tdsContext);
}
}
