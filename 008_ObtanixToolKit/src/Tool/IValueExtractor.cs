/*
 * Contract for turning one attribute of an event status structure into a text value.
 */
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Tool
{
public interface IValueExtractor
{
    TextValue ExtractValue(IEventStatusParameter param, IStructure eventStatusStructure, IEventAttributeDescriptor attribute);
}
}
