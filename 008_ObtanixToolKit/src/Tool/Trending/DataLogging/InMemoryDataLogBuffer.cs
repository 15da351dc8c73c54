/*
 * Keeps logged samples in memory, one linked list per parameter, and returns them by parameter or
 * by time window. Start, Stop and Store maintain the start time, last update time and circular
 * flag that the DataLogBuffer properties report. StartTimeSet and SampleStored are hooks a
 * subclass can use to persist each change, and Store with RestoreStartTime lets a subclass reload
 * saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// Samples are kept per parameter in arrival order; past MaxSampleCount the oldest sample of that
    /// parameter is dropped. Samples arrive on polling threads, so access is locked.
    /// </summary>
    public class InMemoryDataLogBuffer : DataLogBuffer
    {
        readonly Action<Exception> _storageFailure;
        readonly Dictionary<ToolParameterName, LinkedList<ParameterValueSample>> _samples = new Dictionary<ToolParameterName, LinkedList<ParameterValueSample>>();
        /// <summary>
        /// Guards _samples; Store also updates the circular, last-update and reconnecting fields
        /// while holding it.
        /// </summary>
        readonly object _lock = new object();
        bool _started;
        bool _reconnecting;
        bool _isCircular;
        /// <summary>
        /// DateTime.MinValue means logging has never started and no start time was restored.
        /// </summary>
        DateTime _originalStartTime = DateTime.MinValue;
        DateTime _lastUpdateTime = DateTime.MinValue;

        public InMemoryDataLogBuffer(Action<Exception> storageFailure)
        {
            _storageFailure = storageFailure;
        }

        public override bool HasData
        {
            get { lock (_lock) return _samples.Values.Any(samples => samples.Count > 0); }
        }

        public override bool HasStorageFailure { get; set; }

        public override bool IsCircular
        {
            get { return _isCircular; }
        }

        public override bool IsDataLogStarted
        {
            get { return _started; }
        }

        public override DateTime LastUpdateTime
        {
            // After SessionsReconnecting this stays at the last stored sample's time until Store
            // clears the flag; while stopped it holds whichever was set last, the stop time or a
            // stored sample's time.
            get { return _started && !_reconnecting ? DateTime.Now : _lastUpdateTime; }
        }

        public override DateTime OriginalStartTime
        {
            get { return _originalStartTime; }
        }

        public override int? MaxSampleCount { get; set; }

        public override void Start()
        {
            if (_started)
                return;
            _started = true;
            // Only the first Start records a start time and calls StartTimeSet; a restart after
            // Stop, or a start after RestoreStartTime, keeps the earlier time.
            if (_originalStartTime == DateTime.MinValue)
            {
                _originalStartTime = DateTime.Now;
                StartTimeSet(_originalStartTime);
            }
        }

        public override void Stop()
        {
            if (!_started)
                return;
            _started = false;
            _lastUpdateTime = DateTime.Now;
        }

        public override void Dispose()
        {
            Stop();
        }

        public override void AddSample(ToolParameterName name, ParameterValueSample sample)
        {
            // Samples that arrive while stopped are dropped without error.
            if (!_started)
                return;
            // A failure in storing or in the SampleStored hook is not thrown to the caller; it
            // sets HasStorageFailure and goes to the callback.
            try
            {
                Store(name, sample);
                SampleStored(name, sample);
            }
            catch (Exception e)
            {
                HasStorageFailure = true;
                _storageFailure(e);
            }
        }

        /// <summary>
        /// Keeps the sample in memory; used for new samples and for samples read back from a file.
        /// </summary>
        protected void Store(ToolParameterName name, ParameterValueSample sample)
        {
            lock (_lock)
            {
                LinkedList<ParameterValueSample> samples;
                // A parameter's list is created on its first sample, keyed by a new
                // ToolParameterName built from name.
                if (!_samples.TryGetValue(name, out samples))
                    _samples.Add(new ToolParameterName(name), samples = new LinkedList<ParameterValueSample>());
                samples.AddLast(sample);
                // Example: with MaxSampleCount 3, a fourth sample makes the count 4, so the oldest
                // is dropped and IsCircular stays true from then on. Only one sample is dropped
                // per call, so lowering the limit later does not trim a longer list.
                if (MaxSampleCount.HasValue && samples.Count > MaxSampleCount.Value)
                {
                    samples.RemoveFirst();
                    _isCircular = true;
                }
                _lastUpdateTime = sample.Time;
                _reconnecting = false;
            }
        }

        /// <summary>Sets the start time of samples read back from a file.</summary>
        protected void RestoreStartTime(DateTime originalStartTime)
        {
            _originalStartTime = originalStartTime;
        }

        /// <summary>Called once, when logging first starts.</summary>
        protected virtual void StartTimeSet(DateTime originalStartTime)
        {
        }

        /// <summary>Called after a new sample is kept in memory.</summary>
        protected virtual void SampleStored(ToolParameterName name, ParameterValueSample sample)
        {
        }

        /// <summary>Events are not kept in memory.</summary>
        public override void LogEvent(EventInstance eventInstance)
        {
        }

        public override void IterateSamples(DateTime startTime, TimeSpan duration, ParameterValueSampleDelegate sampleCallback)
        {
            // Clamps the end so startTime + duration cannot overflow: with startTime one day
            // before DateTime.MaxValue and a duration of two days, endTime becomes MaxValue. Both
            // ends are inclusive.
            DateTime endTime = DateTime.MaxValue - startTime < duration ? DateTime.MaxValue : startTime + duration;
            List<KeyValuePair<ToolParameterName, ParameterValueSample>> selected;
            lock (_lock)
            {
                selected = _samples.SelectMany(pair => pair.Value.Select(sample => new KeyValuePair<ToolParameterName, ParameterValueSample>(pair.Key, sample)))
                    .Where(pair => pair.Value.Time >= startTime && pair.Value.Time <= endTime)
                    .OrderBy(pair => pair.Value.Time)
                    .ToList();
            }
            // The callback runs on a copied list after the lock is released, so samples stored
            // meanwhile neither wait for it nor change this pass.
            foreach (var pair in selected)
                sampleCallback(pair.Key, pair.Value);
        }

        public override IEnumerable<ParameterValueSample> GetAllSamples(ToolParameterName name)
        {
            lock (_lock)
            {
                LinkedList<ParameterValueSample> samples;
                // Returns an array copy that the caller can enumerate outside the lock; an unknown
                // parameter gives an empty array.
                return _samples.TryGetValue(name, out samples) ? samples.ToArray() : new ParameterValueSample[0];
            }
        }

        public override void SessionsReconnecting()
        {
            _reconnecting = true;
        }
    }
}
