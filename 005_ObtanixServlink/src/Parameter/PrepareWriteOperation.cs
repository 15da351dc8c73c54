using System.Globalization;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// Before a setting is written, the SID's non-volatile group prepare function is run for the
    /// setting's group; the value is written once that has finished. Without a prepare function the
    /// value is written at once.
    /// </summary>
    internal class PrepareWriteOperation : IWriteOperation
    {
        readonly ParameterDescriptor _descriptor;
        readonly ISession _session;
        readonly IParameterDocument _paramDocument;
        readonly ServlinkWriteOperation _write;

        public PrepareWriteOperation(ParameterDescriptor descriptor, ISession session, IParameterDocument paramDocument)
        {
            _descriptor = descriptor;
            _session = session;
            _paramDocument = paramDocument;
            _write = new ServlinkWriteOperation(descriptor, session);
        }

        public void Write(TextValue value, WriteFinishedDelegate writeFinished, int priority)
        {
            FunctionDescriptor prepare = _session.SidDocument.NonVolatileGroupPrepareFunction;
            if (prepare == null || !_descriptor.NonVolatileGroupId.HasValue)
            {
                _write.Write(value, writeFinished, priority);
                return;
            }
            new FunctionWrite(prepare, new[] { new TextValue(_descriptor.NonVolatileGroupId.Value.ToString(CultureInfo.InvariantCulture)) },
                () => _write.Write(value, writeFinished, priority), error => writeFinished?.Invoke(false), _paramDocument, null, null);
        }
    }
}
