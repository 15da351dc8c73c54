// Stands in for the SciChart charting library (SciChart.Core.Framework): the handle of a suspended redraw.
// Nothing is drawn here, so suspending and resuming do nothing.
using System;

namespace SciChart.Core.Framework
{
    /// <summary>
    /// Returned by SuspendUpdates; disposing it resumes drawing.
    /// </summary>
    public interface IUpdateSuspender : IDisposable
    {
    }

    internal sealed class UpdateSuspender : IUpdateSuspender
    {
        public void Dispose()
        {
        }
    }
}
