/*
 * Contract for a named value tied to an XCP variable. It reports its type, validity and update
 * kind, takes new values as IConvertible, can be reset, and raises property-change notifications.
 */
using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp.Interfaces;
using System;

namespace BelvoRo.Core.Interfaces
{
    public interface IDataItem : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }
        IXCPVariable Variable { get; }
        TypeCode DataType { get; }
        bool IsDataValid { get; }
        DataItemValueUpdateType UpdateType { get; }

        void UpdateValue(IConvertible value);
        void ResetValue();
    }
}
