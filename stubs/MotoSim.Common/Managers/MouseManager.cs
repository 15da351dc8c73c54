// Stand-in for MotoSim.Common.Managers.MouseManager (MotoSim library): remembers where a mouse
// gesture started and gives the distance moved since.
using System;
using System.Windows;

namespace MotoSim.Common.Managers
{
    /// <summary>
    /// Tracks the start point of a mouse gesture (e.g. to decide when a drag begins).
    /// </summary>
    public class MouseManager
    {
        private Point mStart;

        /// <summary>
        /// Starts a new gesture at the given position.
        /// </summary>
        public void Restart(Point position)
        {
            mStart = position;
        }

        /// <summary>
        /// The absolute horizontal and vertical distances from the start point.
        /// </summary>
        public Point GetOffsets(Point position)
        {
            return new Point(Math.Abs(position.X - mStart.X), Math.Abs(position.Y - mStart.Y));
        }
    }
}
