// Stands in for the Obtanix SDK (Obtanix.Utility): a repeating timer whose callback runs on a synchronizing object when one is set.
using System;
using System.ComponentModel;

namespace Obtanix.Utility
{
    public sealed class Timer : IDisposable
    {
        readonly Action _elapsed;
        readonly System.Threading.Timer _timer;
        int _interval = 1000;
        bool _running;

        /// <summary>
        /// The tag plays no part in timing.
        /// </summary>
        public Timer(Action elapsed, object tag)
        {
            _elapsed = elapsed;
            _timer = new System.Threading.Timer(state => Elapsed());
        }

        /// <summary>Milliseconds between two calls.</summary>
        public int Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                if (_running) Start();
            }
        }

        public ISynchronizeInvoke SynchronizingObject { get; set; }

        public void Start()
        {
            _running = true;
            _timer.Change(_interval, _interval);
        }

        public void Stop()
        {
            _running = false;
            _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        public void Dispose()
        {
            _running = false;
            _timer.Dispose();
        }

        void Elapsed()
        {
            if (!_running)
                return;
            if (SynchronizingObject != null)
            {
                // This runs on a thread-pool timer: once the synchronizing object takes no more calls (its window is
                // closed), the timer stops rather than end the process.
                try
                {
                    SynchronizingObject.BeginInvoke((Action)(() => { if (_running) _elapsed(); }), new object[0]);
                }
                catch (InvalidOperationException)
                {
                    Stop();
                }
            }
            else
                _elapsed();
        }
    }
}
