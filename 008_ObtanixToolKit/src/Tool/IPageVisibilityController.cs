/*
 * Disposable source that reports page visibility changes through one settable callback taking a
 * page Guid and a flag.
 */
using System;

namespace Obtanix.ToolKit.Tool
{
public interface IPageVisibilityController : IDisposable
{
    Action<Guid, bool> PageVisibilityChanged { get; set; }
}
}
