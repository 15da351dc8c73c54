using System.Threading;
using System.Threading.Tasks;

namespace BelvoRo.Core.Tests
{
    /// <summary>
    /// Runs what is posted to it one at a time and in the order posted, as a UI thread does, so that
    /// a connection's state changes (posted to the context it was built on) are never reordered.
    /// </summary>
    internal sealed class SerialSynchronizationContext : SynchronizationContext
    {
        private readonly object mLock = new object();
        private Task mLast = Task.FromResult(0);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (mLock)
            {
                mLast = mLast.ContinueWith(_ =>
                {
                    SetSynchronizationContext(this);
                    d(state);
                }, TaskScheduler.Default);
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
