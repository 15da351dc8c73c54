/*
 * Relays progress by turning an Action<Progress> into ProgressUpdated event calls, unpacking
 * Message, Count and TotalCount as separate arguments.
 */
using System;

namespace Obtanix.Automation
{
    /// <summary>
    /// Relays progress reports to subscribers of the ProgressUpdated event.
    /// </summary>
    public class ProgressAdapter
    {
        public event ProgressUpdatedAction ProgressUpdated;

        internal Action<Progress> ProgressAction
        {
            get
            {
                // Each get returns a new delegate that reads the event at call time, so
                // subscribers added later are reached too. Copying to a local keeps the null check
                // and the call on the same handler.
                return progress =>
                {
                    ProgressUpdatedAction handler = ProgressUpdated;
                    if (handler != null)
                    {
                        handler(progress.Message, progress.Count, progress.TotalCount);
                    }
                };
            }
        }
    }
}
