/*
 * Contract for versioned tool options that can announce their own changes.
 */
using System.Xml.Serialization;

namespace Obtanix.ToolKit.ToolOptions
{
public interface IToolOptions
{
    int Version { get; }

    void NotifyChanges();
}
}
