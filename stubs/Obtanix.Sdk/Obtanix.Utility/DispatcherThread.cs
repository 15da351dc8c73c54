// Stands in for the Obtanix SDK (Obtanix.Utility): stands in for a host program's UI dispatcher (a hidden window's message loop): one thread that runs the
// delegates handed to it in order, so callbacks marked for the synchronizing object never run at the same time.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;

namespace Obtanix.Utility
{
    public sealed class DispatcherThread : ISynchronizeInvoke, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        public DispatcherThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "DispatcherThread" };
            _thread.Start();
        }

        public bool InvokeRequired
        {
            get { return Thread.CurrentThread != _thread; }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var result = new Result();
            _queue.Add(() =>
            {
                try
                {
                    result.Value = method.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    result.Error = e.InnerException ?? e;
                    System.Diagnostics.Trace.WriteLine(result.Error, "DispatcherThread");
                }
                result.Complete();
            });
            return result;
        }

        public object EndInvoke(IAsyncResult asyncResult)
        {
            var result = (Result)asyncResult;
            result.AsyncWaitHandle.WaitOne();
            if (result.Error != null)
                throw result.Error;
            return result.Value;
        }

        public object Invoke(Delegate method, object[] args)
        {
            if (!InvokeRequired)
                return method.DynamicInvoke(args);
            return EndInvoke(BeginInvoke(method, args));
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
        }

        void Run()
        {
            foreach (Action action in _queue.GetConsumingEnumerable())
                action();
        }

        sealed class Result : IAsyncResult
        {
            readonly ManualResetEvent _done = new ManualResetEvent(false);

            public object Value;
            public Exception Error;

            public void Complete()
            {
                IsCompleted = true;
                _done.Set();
            }

            public bool IsCompleted { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return _done; }
            }

            public object AsyncState
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }
        }
    }
}
