using System;
using System.Collections.Generic;
using Obtanix.Automation;
using System.Text;

namespace Obtanix.Automation
{
    /// <summary>
    /// Holds all information about the events contained in the device
    /// </summary>
    public class EventValue
    {
        private readonly DateTime _timeStamp;
        private readonly List<Event> _events;
        private readonly string _errorMessage;

        /// <summary>
        /// Constructs the EventValue 
        /// Only used internally
        /// </summary>
        /// <param name="timeStamp">When events were pulled from device</param>
        /// <param name="errorMessage">string of the error if it exits</param>
        /// <param name="events">Events read from the device</param>
        public EventValue(DateTime timeStamp, string errorMessage, List<Event> events)
        {
            _timeStamp = timeStamp;
            _errorMessage = errorMessage;
            _events = events;
        }

        /// <summary>
        /// When the value was read from the device
        /// </summary>
        public DateTime TimeStamp { get { return _timeStamp; } }
        /// <summary>
        /// Error message for the event read - Empty when no error
        /// </summary>
        public String ErrorMessage { get { return _errorMessage; } }
        /// <summary>
        /// Array held and pulled from the server - All items in the array are Events
        /// </summary>
        public Event[] Data { get { return _events.ToArray(); } }

        /// <summary>
        /// ToString function overridden to prevent type from printing
        /// </summary>
        /// <returns>A copy of the events that were pulled from the device</returns>
        public override string ToString()
        {
            // An empty list gives a fixed message instead of an empty string. A null list throws.
            if (_events.Count == 0)
                return "No events";

            StringBuilder sb = new StringBuilder();

            foreach (Event e in _events)
            {
                // Each event ends with a line feed, so the result ends with one too.
                sb.Append(e.ToString() + "\n");
            }

            return sb.ToString();
        }
    }
}
