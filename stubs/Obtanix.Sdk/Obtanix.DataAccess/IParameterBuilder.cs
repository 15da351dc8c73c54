// Stands in for the Obtanix SDK (Obtanix.DataAccess): makes the parameter objects of a protocol's session.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IParameterBuilder
    {
        IBasicParameter Parameter(ParameterDescriptor descriptor, ISession session, IParameterDocument paramDocument);

        IArrayParameter ArrayParameter(ParameterDescriptor descriptor, ISession session, IParameterDocument paramDocument);

        IEventStatusParameter EventStatusParameter(EventStatusDescriptor descriptor, ISession session);

        ILogicManagerParameter LogicManagerParameter(LogicManagerDescriptor descriptor, ISession session, IParameterDocument paramDocument);

        StructureParameter StructureParameter(StructureParameterDescriptor descriptor, ISession session, IParameterDocument paramDocument);

        bool IsCompatibleWithSession(ISession session);
    }
}
