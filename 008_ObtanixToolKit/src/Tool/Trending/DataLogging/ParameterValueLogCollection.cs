/*
 * Holds a DataLog's parameter logs in a list, in the order they were added, and finds one by
 * parameter name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obtanix.DataAccess;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    [Serializable]
    public class ParameterValueLogCollection : IEnumerable<ParameterValueLog>
    {
        readonly List<ParameterValueLog> _logs = new List<ParameterValueLog>();

        public ParameterValueLogCollection(DataLog owner)
        {
        }

        /// <summary>
        /// Duplicates are not checked, so adding the same log twice keeps both entries.
        /// </summary>
        public void Add(ParameterValueLog log)
        {
            _logs.Add(log);
        }

        public void Remove(ParameterValueLog log)
        {
            // Removes only the first matching entry; a log that is not present is ignored.
            _logs.Remove(log);
        }

        public bool Contains(ParameterValueLog log)
        {
            return _logs.Contains(log);
        }

        /// <summary>The log of the named parameter, or null.</summary>
        public ParameterValueLog GetLogWithName(ToolParameterName toolParameterName)
        {
            // Compares with ToolParameterName.Equals and returns the first match in insertion
            // order.
            return _logs.FirstOrDefault(log => log.ToolParameterName.Equals(toolParameterName));
        }

        public IEnumerator<ParameterValueLog> GetEnumerator()
        {
            // Enumerates the live list, so adding or removing during enumeration makes the List
            // enumerator throw.
            return _logs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
