/*
 * Contract for collecting user-facing messages that also acts as a service provider.
 */
using System;

namespace Obtanix.ToolKit.Tool
{
public interface IUserMessages : IServiceProvider
{
    void AddMessage(string message);
}
}
