/*
 * Contract for a recorder that reports its state and how full it is against a settable capacity,
 * and can be reset. It exports its contents to a MAT file or delimited text, comma-separated by
 * default, each export taking a connection.
 */
using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp.Interfaces;
using System.ComponentModel;

namespace BelvoRo.Core.Interfaces
{
    public interface IDataRecorder : INotifyPropertyChanged
    {
        DataRecorderState State { get; }

        bool IsRecordingEnabled { get; set; }
        int Capacity { get; set; }

        int Count { get; }
        double PercentFull { get; }
        bool HasInfiniteCapacity { get; }

        void Reset();

        void ExportToMatFile(string filename, ILECMConnection connection);
        void ExportToDelimitedFile(string filename, ILECMConnection connection, string delimiter = ",");
    }
}
