/*
 * Contract for aligning value components: a write-only left edge, a preferred edge and an
 * alignment request event.
 */
using System;

namespace Obtanix.ToolKit.Tool
{
public interface IValuePositioner
{
    int ValueComponentLeftEdge { set; }
    int PreferredValueComponentLeftEdge { get; }
    event Action ValueAlignmentRequested;
}
}
