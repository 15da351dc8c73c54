// Stands in for the Obtanix SDK (Obtanix.DataAccess): runs a device function: writes the arguments to the function's parameters one by one, then the invoke value to its invoke parameter.
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public abstract class FunctionWriteBase : IDisposable
    {
        readonly IFunctionDescriptor _function;
        readonly TextValue[] _arguments;
        readonly Action _finished;
        readonly SaveFailedDelegate _failed;
        readonly IParameterDocument _document;
        readonly ISynchronizeInvoke _synchronizingObject;
        readonly object _writeLock;
        int _next;
        bool _disposed;

        /// <summary>The writes start at once; finished or failed is called once, on the synchronizing object when given.</summary>
        protected FunctionWriteBase(IFunctionDescriptor function, TextValue[] arguments, Action finished, SaveFailedDelegate failed,
            IParameterDocument document, ISynchronizeInvoke synchronizingObject, object writeLock)
        {
            _function = function;
            _arguments = arguments;
            _finished = finished;
            _failed = failed;
            _document = document;
            _synchronizingObject = synchronizingObject;
            _writeLock = writeLock;
            WriteNext();
        }

        public void Dispose()
        {
            _disposed = true;
        }

        void WriteNext()
        {
            bool invoke = _next >= _arguments.Length;
            ParameterDescriptor descriptor = invoke ? _function.InvokeParameterDescriptor : _function.ParameterDescriptors[_next];
            IBasicParameter parameter = _document.Parameter(descriptor);
            if (parameter == null)
            {
                Report(() => _failed("The device has no parameter " + descriptor.Name + "."));
                return;
            }
            parameter.WriteValue(invoke ? _function.InvokeValue : _arguments[_next], succeeded => Written(descriptor, invoke, succeeded), 250, _writeLock);
        }

        void Written(ParameterDescriptor descriptor, bool invoked, bool succeeded)
        {
            if (!succeeded)
                Report(() => _failed("Writing " + descriptor.Name + " failed."));
            else if (invoked)
                Report(_finished);
            else
            {
                _next++;
                WriteNext();
            }
        }

        void Report(Action report)
        {
            if (_disposed)
                return;
            if (_synchronizingObject != null && _synchronizingObject.InvokeRequired)
                _synchronizingObject.BeginInvoke(report, new object[0]);
            else
                report();
        }
    }
}
