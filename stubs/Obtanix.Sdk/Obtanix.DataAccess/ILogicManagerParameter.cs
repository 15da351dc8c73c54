// Stands in for the Obtanix SDK (Obtanix.DataAccess): a logic manager parameter of a device.
namespace Obtanix.DataAccess
{
    public interface ILogicManagerParameter : IParameter
    {
        void WriteValue(Sid.LogicManagerValue value);
    }
}
