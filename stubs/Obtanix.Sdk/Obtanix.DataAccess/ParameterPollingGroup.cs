// Stands in for the Obtanix SDK (Obtanix.DataAccess): a polling group: while enabled, a timer asks every member to update at the group's rate.
using System.Collections.Generic;
using System.ComponentModel;
using Obtanix.Utility;

namespace Obtanix.DataAccess
{
    public sealed class ParameterPollingGroup : IParameterPollingGroup
    {
        readonly List<IUpdateValue> _values = new List<IUpdateValue>();
        readonly Timer _timer;
        bool _enabled;

        public ParameterPollingGroup(ISynchronizeInvoke synchronizingObject)
        {
            _timer = new Timer(Poll, null) { SynchronizingObject = synchronizingObject, Interval = 100 };
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (value) _timer.Start(); else _timer.Stop();
            }
        }

        public int UpdateRate
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        public void Add(IUpdateValue value)
        {
            lock (_values)
                if (!_values.Contains(value)) _values.Add(value);
        }

        public void Remove(IUpdateValue value)
        {
            lock (_values)
                _values.Remove(value);
        }

        void Poll()
        {
            IUpdateValue[] values;
            lock (_values)
                values = _values.ToArray();
            foreach (IUpdateValue value in values)
                value.UpdateValue(250);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
