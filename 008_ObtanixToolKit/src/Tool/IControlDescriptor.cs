/*
 * Contract for a placed control description: location and size, a deep copy, a hook for the end of
 * deserialization, and disposal with property change notification.
 */
namespace Obtanix.ToolKit.Tool
{
using System;
using System.ComponentModel;
using System.Drawing;

public interface IControlDescriptor : IDisposable, INotifyPropertyChanged
{
    Point Location { get; set; }
    Size Size { get; set; }
    string DefaultPropertyName { get; }

    IControlDescriptor DeepCopy();
    void DeserializationFinished();
}
}
