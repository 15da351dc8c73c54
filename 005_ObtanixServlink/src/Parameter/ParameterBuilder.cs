#region Using Directives

using System;
using Obtanix.Sid.Descriptors;
using Obtanix.DataAccess;
using Obtanix.Sid;

#endregion

namespace Obtanix.Servlink.Parameter
{
  // It is the responsiblity of the ParameterBuilder to create individual parameters, given a descriptor and a session.
  class ParameterBuilder : IParameterBuilder
  {
    public IBasicParameter Parameter(ParameterDescriptor descriptor, DataAccess.ISession session, IParameterDocument paramDocument)
    {
      // The write operation is fixed per parameter when the parameter is created.
      return new BasicParameter(
        new BasicParameterValueCache(session, descriptor, CreateWriteOperation(descriptor, (ISession)session, paramDocument)), descriptor, paramDocument);
    }

    public IArrayParameter ArrayParameter(ParameterDescriptor descriptor, DataAccess.ISession session, IParameterDocument paramDocument)
    {
      // Exact type match only. A subclass of ArrayDescriptor takes the multi-parameter path, which
      // casts to MultiParameterArrayDescriptor.
      if (descriptor.DataTypeDescriptor.GetType() == typeof(ArrayDescriptor))
      {
        return new ArrayParameter(new ArrayParameterValueCache((ISession)session, descriptor), descriptor, paramDocument);
      }
      else
      {
        return new ArrayParameter(new MultiParameterArrayParameterValueCache((ISession)session, paramDocument, descriptor), descriptor, paramDocument);
      }
    }

    public IEventStatusParameter EventStatusParameter(EventStatusDescriptor descriptor, DataAccess.ISession session)
    {
      // The cast holds only for sessions that pass IsCompatibleWithSession.
      return new EventStatusParameter((Session)session, descriptor);
    }


    /// <summary>
    /// Creates a Logic Manager parameter.
    /// </summary>
    /// <param name="descriptor">Descriptor used to create the parameter.</param>
    /// <param name="session">The session in which the parameter is to be created in.</param>
    /// <param name="paramDocument">Parameter document which will be dirtied by user changes.</param>
    /// <returns>An ILogicManagerParameter.</returns>
    public ILogicManagerParameter LogicManagerParameter(LogicManagerDescriptor descriptor, DataAccess.ISession session, IParameterDocument paramDocument)
    {
      return new LogicManagerParameter(new LogicManagerParameterValueCache((ISession)session, descriptor), descriptor, paramDocument.ParameterWriteScheduler);
    }


    /// <summary>
    /// Creates a Structure Parameter <see cref="IStructureParameter"/>.
    /// </summary>
    /// <param name="descriptor">Descriptor used to create the parameter.</param>
    /// <param name="session">The session in which the parameter is to be created in.</param>
    /// <param name="paramDocument">Parameter document which will be dirtied by user changes.</param>
    /// <returns>An <see cref="IStructureParameter"/>.</returns>
    public StructureParameter StructureParameter(StructureParameterDescriptor descriptor, DataAccess.ISession session, IParameterDocument paramDocument)
    {
      return new StructureParameter(new StructureParameterValueCache((ISession)session, descriptor), descriptor, paramDocument.ParameterWriteScheduler);
    }

    /// <summary>
    /// Checks if the given session can be used with this builder
    /// </summary>
    /// <param name="session"></param>
    /// <returns>True if compatible, false if not.</returns>
    public bool IsCompatibleWithSession(DataAccess.ISession session)
    {
      return session is Servlink.Session;
    }

    /// <summary>
    /// Plain write, unless the protocol is ResetFlagWrite and the parameter is a setting. Even
    /// then, parameters used to invoke a function or passed to one keep the plain write; every
    /// other setting gets PrepareWriteOperation.
    /// </summary>
    private IWriteOperation CreateWriteOperation(ParameterDescriptor pd, ISession session, IParameterDocument paramDocument)
    {
      // If it is not the special prepare case, it is a servlink style write
      if (session.SidDocument.NonVolatileProtocol != NonVolatileProtocolType.ResetFlagWrite
          || !pd.IsSetting)
      {
        return new ServlinkWriteOperation(pd, session);
      }

      // It is the special prepare scenario, but it might apply to only some parameters
      foreach (var functionDescriptor in session.SidDocument.FunctionDescriptors.Values)
      {
        if (functionDescriptor.InvokeParameterDescriptor.Name.Equals(pd.Name))
        {
          return new ServlinkWriteOperation(pd, session);
        }
        // Only FunctionDescriptor exposes its parameter list here. Other function types match only
        // through their invoke parameter.
        if (functionDescriptor is FunctionDescriptor)
        {
          foreach (var parameterDescriptor in ((FunctionDescriptor)functionDescriptor).ParameterDescriptors)
          {
            if (parameterDescriptor.Name.Equals(pd.Name))
            {
              return new ServlinkWriteOperation(pd, session);
            }
          }
        }
      }

      return new PrepareWriteOperation(pd, session, paramDocument);
    }
  }
}
