using System;
using System.Collections.Generic;
using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    public abstract class DataLogBuffer : IDisposable
    {
        public enum Event
        {
            Reconnected,
            SampleRateChanged,
            SecurityLevelChaged
        }

        /// <summary>
        /// Something that happened to the log at a time.
        /// </summary>
        public class EventInstance
        {
            public EventInstance(Event loggedEvent, DateTime time)
            {
            }
        }

        public abstract bool HasData { get; }

        public abstract bool HasStorageFailure { get; set; }

        /// <summary>True once old samples have been dropped to stay within MaxSampleCount.</summary>
        public abstract bool IsCircular { get; }

        public abstract bool IsDataLogStarted { get; }

        /// <summary>Now while logging runs; otherwise when logging last stopped or last logged.</summary>
        public abstract DateTime LastUpdateTime { get; }

        /// <summary>When logging first started; export times count from here.</summary>
        public abstract DateTime OriginalStartTime { get; }

        /// <summary>The most samples kept per parameter; null means no limit.</summary>
        public abstract int? MaxSampleCount { get; set; }

        public abstract void Start();

        public abstract void Stop();

        public abstract void Dispose();

        /// <summary>Stores a sample while logging runs; ignored otherwise.</summary>
        public abstract void AddSample(ToolParameterName name, ParameterValueSample sample);

        public abstract void LogEvent(EventInstance eventInstance);

        /// <summary>
        /// Hands every sample from startTime to startTime + duration to the callback, oldest first.
        /// </summary>
        public abstract void IterateSamples(DateTime startTime, TimeSpan duration, ParameterValueSampleDelegate sampleCallback);

        public abstract IEnumerable<ParameterValueSample> GetAllSamples(ToolParameterName name);

        /// <summary>
        /// Every session is disconnected: LastUpdateTime stays at the last sample until one arrives.
        /// </summary>
        public abstract void SessionsReconnecting();
    }
}
