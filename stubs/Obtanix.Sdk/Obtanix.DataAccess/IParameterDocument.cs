// Stands in for the Obtanix SDK (Obtanix.DataAccess): the parameters of one device application within a session.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IParameterDocument
    {
        ISession Session { get; }

        ParameterWriteScheduler ParameterWriteScheduler { get; }

        /// <summary>The parameter for the descriptor, or null when the document has none.</summary>
        IBasicParameter Parameter(ParameterDescriptor descriptor);
    }
}
