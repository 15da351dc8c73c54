// Stands in for the Obtanix SDK (Obtanix.DataAccess): the polling group used while there is no network: it keeps its settings and reads nothing.
namespace Obtanix.DataAccess
{
    public sealed class NullParameterPollingGroup : IParameterPollingGroup
    {
        public static readonly NullParameterPollingGroup Singleton = new NullParameterPollingGroup();

        NullParameterPollingGroup()
        {
        }

        public bool Enabled { get; set; }

        public int UpdateRate { get; set; }

        public void Add(IUpdateValue value)
        {
        }

        public void Remove(IUpdateValue value)
        {
        }

        public void Dispose()
        {
        }
    }
}
