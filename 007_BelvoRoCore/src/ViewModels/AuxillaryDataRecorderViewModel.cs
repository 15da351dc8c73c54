/*
 * Three sealed recorder view models each pair a record type with its matching recorder model,
 * built with the argument 1000, and report a fixed type label through an overridden property.
 */
using BelvoRo.Core.Models;
using System.Collections.Concurrent;

namespace BelvoRo.Core.ViewModels
{
    public sealed class KnockDataRecorderViewModel:DataRecorderViewModel<KnockDataRecord>
    {
        public override string DataInterfaceRecorderType => "Knock";
        public KnockDataRecorderViewModel() : base(new KnockDataRecorderModel(1000))
        {
        }
    }
    /// <summary>
    /// Unlike the other two, this recorder is typed on DataRecord itself rather than on a dedicated
    /// record type.
    /// </summary>
    public sealed class MonitorDataRecorderViewModel:DataRecorderViewModel<DataRecord>
    {
        public override string DataInterfaceRecorderType => "Monitor";
        public MonitorDataRecorderViewModel() : base(new MonitorDataRecorderModel(1000))
        {
        }
    }
    public sealed class RTCDCDataRecorderViewModel : DataRecorderViewModel<RTCDCDataRecord>
    {
        public override string DataInterfaceRecorderType => "RTCDC";
        public RTCDCDataRecorderViewModel() : base(new RTCDCDataRecorderModel(1000))
        {
        }
    }
}
