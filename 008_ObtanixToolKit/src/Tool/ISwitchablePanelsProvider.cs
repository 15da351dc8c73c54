/*
 * Contract for objects that expose a mutable list of switchable panels.
 */
using System.Collections.Generic;

namespace Obtanix.ToolKit.Tool
{
public interface ISwitchablePanelsProvider
{
    List<SwitchablePanel> Panels { get; }
}
}
