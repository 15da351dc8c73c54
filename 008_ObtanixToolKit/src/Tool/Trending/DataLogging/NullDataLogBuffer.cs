/*
 * Stands in for a log that is not active: every query reports no data, no start and
 * DateTime.MinValue times, and every action does nothing.
 */
using System;
using System.Collections.Generic;
using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// The buffer of a DataLog that is not active: it holds nothing.
    /// </summary>
    public sealed class NullDataLogBuffer : DataLogBuffer
    {
        /// <summary>
        /// One shared instance serves every inactive log; the private constructor keeps it the only
        /// one.
        /// </summary>
        public static readonly NullDataLogBuffer Singleton = new NullDataLogBuffer();

        NullDataLogBuffer()
        {
        }

        public override bool HasData
        {
            get { return false; }
        }

        /// <summary>
        /// Stored but never acted on here; since the instance is shared, a value set by one user is
        /// seen by all.
        /// </summary>
        public override bool HasStorageFailure { get; set; }

        public override bool IsCircular
        {
            get { return false; }
        }

        public override bool IsDataLogStarted
        {
            get { return false; }
        }

        /// <summary>
        /// MinValue matches an InMemoryDataLogBuffer that has never logged.
        /// </summary>
        public override DateTime LastUpdateTime
        {
            get { return DateTime.MinValue; }
        }

        public override DateTime OriginalStartTime
        {
            get { return DateTime.MinValue; }
        }

        public override int? MaxSampleCount { get; set; }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        public override void Dispose()
        {
        }

        public override void AddSample(ToolParameterName name, ParameterValueSample sample)
        {
        }

        public override void LogEvent(EventInstance eventInstance)
        {
        }

        public override void IterateSamples(DateTime startTime, TimeSpan duration, ParameterValueSampleDelegate sampleCallback)
        {
        }

        public override IEnumerable<ParameterValueSample> GetAllSamples(ToolParameterName name)
        {
            // A new empty array each call, so callers can enumerate it like a real buffer's
            // result.
            return new ParameterValueSample[0];
        }

        public override void SessionsReconnecting()
        {
        }
    }
}
