/*
 * Contract that exposes the values read from a serialized parameter row: bounds, location and
 * size, the parameter name, identifier, units and enumeration, and the read-only, units-from-SID
 * and continuous-update flags. It also has a hook for when deserialization in a given context
 * finishes.
 */
using System.Drawing;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Serialization;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Tool.Serialization
{
public interface IParameterRowDeserializer
{
    Rectangle Bounds { get; }

    ToolParameterName ToolParameterName { get; }
    bool UpdateContinuously { get; }
    bool IsUnitsSetBySid { get; }
    LocalizedString Identifier { get; }
    LocalizedString Units { get; }
    LocalizedEnumeration Enumeration { get; }

    Point Location { get; }
    Size Size { get; }

    bool IsReadOnly { get; }

    void OnDeserialized(DocumentSerializationContext toolContext);
}
}
