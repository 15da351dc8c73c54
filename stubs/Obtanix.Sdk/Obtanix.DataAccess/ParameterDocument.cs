// Stands in for the Obtanix SDK (Obtanix.DataAccess): the parameter document of a session: the parameters of the
// device application its SID describes, each made on first request by the protocol's parameter builder, the
// IParameterBuilder in the protocol assemblies (the Obtanix.*.dll files in the application's folder) that is
// compatible with the session. The protocol makes a session's document (Create); ParameterDocument.Of(session)
// finds it until the session ends.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class ParameterDocument : IParameterDocument
    {
        static readonly Dictionary<ISession, ParameterDocument> Documents = new Dictionary<ISession, ParameterDocument>();
        static readonly Lazy<IParameterBuilder[]> Builders = new Lazy<IParameterBuilder[]>(FindBuilders);
        readonly IParameterBuilder _builder;
        readonly Dictionary<ParameterName, IParameter> _parameters = new Dictionary<ParameterName, IParameter>();

        ParameterDocument(ISession session, ISidDocument sidDocument, IParameterBuilder builder)
        {
            Session = session;
            SidDocument = sidDocument;
            _builder = builder;
        }

        /// <summary>
        /// Makes the session's document of the SID, found through Of until the session ends; NotSupportedException
        /// when no protocol assembly builds parameters for the session.
        /// </summary>
        public static ParameterDocument Create(ISession session, ISidDocument sidDocument)
        {
            IParameterBuilder builder = Builders.Value.FirstOrDefault(candidate => candidate.IsCompatibleWithSession(session));
            if (builder == null)
                throw new NotSupportedException("No protocol assembly builds the parameters of a " + session.GetType().FullName + ".");
            var document = new ParameterDocument(session, sidDocument, builder);
            lock (Documents)
                Documents[session] = document;
            session.Disposed += ended =>
            {
                lock (Documents)
                    Documents.Remove(ended);
            };
            return document;
        }

        /// <summary>The session's document; null when it has none or has ended.</summary>
        public static ParameterDocument Of(ISession session)
        {
            lock (Documents)
                return Documents.TryGetValue(session, out ParameterDocument document) ? document : null;
        }

        public ISession Session { get; }

        public ISidDocument SidDocument { get; }

        public ParameterWriteScheduler ParameterWriteScheduler { get; } = new ParameterWriteScheduler();

        /// <summary>One parameter object per parameter name, made on first request.</summary>
        public IBasicParameter Parameter(ParameterDescriptor descriptor)
        {
            return (IBasicParameter)Get(descriptor.Name, () => _builder.Parameter(descriptor, Session, this));
        }

        public IArrayParameter ArrayParameter(ParameterDescriptor descriptor)
        {
            return (IArrayParameter)Get(descriptor.Name, () => _builder.ArrayParameter(descriptor, Session, this));
        }

        /// <summary>The table of that name the SID describes, of its index and output array parameters; else null.</summary>
        public LookupTableParameter GetTableParameter(ParameterName name)
        {
            var descriptor = (LookupTableDescriptor)SidDocument.LookupTableDescriptors[name];
            if (descriptor == null)
                return null;
            return (LookupTableParameter)Get(name, () => new LookupTableParameter(descriptor,
                descriptor.IndexArrayDescriptors.Select(ArrayParameter).ToList(), ArrayParameter(descriptor.OutputArrayDescriptor)));
        }

        /// <summary>The stand-in saves no session's values to non-volatile memory, so the save is refused.</summary>
        public void SaveValues(Action finished, Action<string> failed, Action<string, string, Action> prompt,
            Action<string, Action> confirm, Action<string> disabled, ISynchronizeInvoke synchronizingObject)
        {
            throw new NotSupportedException("The stand-in saves no values to non-volatile memory.");
        }

        public void CancelSave()
        {
        }

        IParameter Get(ParameterName name, Func<IParameter> make)
        {
            lock (_parameters)
            {
                if (!_parameters.TryGetValue(name, out IParameter parameter))
                    _parameters.Add(name, parameter = make());
                return parameter;
            }
        }

        /// <summary>One of each parameter builder class of the protocol assemblies.</summary>
        static IParameterBuilder[] FindBuilders()
        {
            return Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Obtanix.*.dll").OrderBy(file => file)
                .SelectMany(file => LoadableTypes(Assembly.LoadFrom(file)))
                .Where(type => !type.IsAbstract && typeof(IParameterBuilder).IsAssignableFrom(type))
                .Select(type => (IParameterBuilder)Activator.CreateInstance(type, true)).ToArray();
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
