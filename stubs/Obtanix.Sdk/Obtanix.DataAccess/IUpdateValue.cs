// Stands in for the Obtanix SDK (Obtanix.DataAccess): a value that is read from the device on request.
using System;

namespace Obtanix.DataAccess
{
    public interface IUpdateValue
    {
        event Action<IUpdateValue> ValueUpdated;

        void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated);

        bool IsValued { get; }

        void UpdateValue();

        void UpdateValue(int priority);
    }
}
