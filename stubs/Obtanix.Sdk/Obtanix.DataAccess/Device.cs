// Stands in for the Obtanix SDK (Obtanix.DataAccess): a device found on a network, with the parameter document of its application.
namespace Obtanix.DataAccess
{
    public class Device
    {
        public Device(IParameterDocument parameterDocument)
        {
            ParameterDocument = parameterDocument;
        }

        public IParameterDocument ParameterDocument { get; }
    }
}
