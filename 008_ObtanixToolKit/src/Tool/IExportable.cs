using Obtanix.DataAccess;
using System.Globalization;

namespace Obtanix.ToolKit.Tool
{
/// <summary>
/// This public interface is being used by the Parameter docuement to
/// export the contents of the ParameterDocument subsidiary Configuration object.
/// </summary>
/// <remarks>
/// The Parameter Document needs a generic interface via which it
/// can instruct any object (that is exportable)
/// to dump the contents of its hierarchy via this export method.
/// </remarks>
public interface IExportable
{
    /// <summary>
    /// Writes this object's contents, under the given hierarchical name, through the formatter,
    /// formatting values in the given culture.
    /// </summary>
    void Export(IParameterDocument paramDoc, Obtanix.Sid.Descriptors.ParameterName hierarchicalName, IExportFormatter formatter, CultureInfo cultureInfo);
}
}
