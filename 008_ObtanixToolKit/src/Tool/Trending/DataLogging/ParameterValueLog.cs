/*
 * Keeps one tool parameter logged while its device is connected. Register enrolls the log with the
 * registry as an independent user, and the registry then calls ParametersAvailable and
 * ParametersUnavailable as the device's parameters come and go. ParametersAvailable finds the live
 * parameter, adds it to the polling group and subscribes to its updates. Each update becomes a
 * sample in the buffer given by SetDataLogBuffer. Until that buffer is set, updates are dropped.
 */
using System;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Tool.Trending.DataLogging
{
    /// <summary>
    /// Registered as a parameter document user: when the device's parameters are available, the
    /// parameter joins the DataLog's polling group and each value read is stored as a sample.
    /// </summary>
    [Serializable]
    public class ParameterValueLog : IParameterDocumentUser
    {
        readonly ToolParameterName _toolParameterName;
        readonly LocalizedString _label;
        readonly LocalizedString _units;
        readonly LocalizedEnumeration _enumeration;
        /// <summary>
        /// These fields are not serialized, so a log read back from a document starts with them
        /// null until ParametersAvailable fills them again.
        /// </summary>
        [NonSerialized] ParameterDescriptor _descriptor;
        [NonSerialized] DataLogBuffer _dataLogBuffer;
        [NonSerialized] IBasicParameter _parameter;
        [NonSerialized] IParameterPollingGroup _pollingGroup;

        public ParameterValueLog(ToolParameterName toolParameterName, LocalizedString label, LocalizedString units, ParameterDescriptor descriptor, LocalizedEnumeration enumeration)
        {
            _toolParameterName = toolParameterName;
            _label = label;
            _units = units;
            _descriptor = descriptor;
            _enumeration = enumeration;
        }

        public ToolParameterName ToolParameterName
        {
            get { return _toolParameterName; }
        }

        public LocalizedString Label
        {
            get { return _label; }
        }

        public LocalizedString Units
        {
            // A log made without units reports empty text, never null.
            get { return _units ?? new LocalizedString(string.Empty); }
        }

        /// <summary>
        /// An enumerated parameter exports the name of each value beside the value.
        /// </summary>
        public bool ExportIncludesValueNames
        {
            get { return _enumeration != null && !_enumeration.IsEmpty; }
        }

        public string GetValueName(TextValue value)
        {
            // Empty when the log has no enumeration or the value has no name in it.
            return _enumeration?.GetName(value.AsString())?.ToString() ?? string.Empty;
        }

        public void SetDataLogBuffer(DataLogBuffer dataLogBuffer)
        {
            _dataLogBuffer = dataLogBuffer;
        }

        public void Register(ParameterDocumentUserRegistry registry, ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider)
        {
            registry.RegisterIndependentParameterDocumentUser(this, pollingGroupProvider);
        }

        public void Deactivate(IParameterPollingGroup pollingGroup, ParameterDocumentUserRegistry registry)
        {
            registry.UnregisterIndependentParameterDocumentUser(this);
            ReleaseParameter();
        }

        /// <summary>
        /// The parameter is the one the device's SID describes by the log's name, when it has one; a log read back
        /// from a document has no descriptor until then.
        /// </summary>
        public void ParametersAvailable(IParameterDocument paramDocument, IParameterPollingGroup pollingGroup)
        {
            // Releasing first means a repeated call neither subscribes twice nor leaves the
            // parameter in the previous polling group.
            ReleaseParameter();
            // The SID's descriptor wins; when the document has no SID, the descriptor already held
            // is kept.
            _descriptor = (ParameterDescriptor)paramDocument.SidDocument?.ParameterDescriptors[_toolParameterName.ParameterName] ?? _descriptor;
            _parameter = _descriptor == null ? null : paramDocument.Parameter(_descriptor);
            // Without a descriptor or a live parameter, the log stays idle and records nothing.
            if (_parameter == null)
                return;
            _pollingGroup = pollingGroup;
            _pollingGroup.Add(_parameter);
            _parameter.ValueUpdated += ParameterValueUpdated;
        }

        public void ParametersUnavailable(IParameterPollingGroup pollingGroup)
        {
            ReleaseParameter();
        }

        public void SecurityLevelChanged(IParameterPollingGroup pollingGroup)
        {
        }

        void ParameterValueUpdated(IUpdateValue value)
        {
            // Samples carry the local time of the notification. Updates with no value, or arriving
            // before a buffer is set, are skipped.
            if (_parameter != null && _parameter.IsValued)
                _dataLogBuffer?.AddSample(_toolParameterName, new ParameterValueSample(DateTime.Now, _parameter.TextValue));
        }

        void ReleaseParameter()
        {
            // Makes release safe to repeat, for example Deactivate after ParametersUnavailable.
            if (_parameter == null)
                return;
            _parameter.ValueUpdated -= ParameterValueUpdated;
            // Uses the group stored in ParametersAvailable, not the group the caller passes in.
            _pollingGroup.Remove(_parameter);
            _parameter = null;
        }
    }
}
