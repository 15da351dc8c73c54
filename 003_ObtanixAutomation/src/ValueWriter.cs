/*
 * Writes a batch of named values to a device and reports back through valuesWritten when the batch
 * ends. The constructor checks that names and values pair up, lets the addParameters delegate fill
 * the parameter map, value store and error messages, and drops base parameters that a derived
 * parameter in the same batch covers. It then gets DeviceSettings from the derived class and
 * starts a chain: each WriteNextSetting call gets ValueWritten as its callback, and that callback
 * starts the next one, until WriteNextSetting returns false. A reconnect ends the chain early.
 * Errors are kept under each parameter's escaped name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
    internal abstract class ValueWriter
    {
        /// <summary>
        /// The key a lost connection is recorded under in the error messages, since that error
        /// belongs to no one parameter.
        /// </summary>
        private const string UnknowParameterNameFlag = "Unknown";
        /// <summary>
        /// Filled by addParameters and read by every WriteNextSetting call.
        /// </summary>
        private readonly ValueStore _valueStore = new ValueStore();
        /// <summary>
        /// Values are stored as object but are cast to IParameter in the base-parameter check.
        /// </summary>
        private readonly Dictionary<ParameterName, object> _parameters = new Dictionary<ParameterName, object>();
        private readonly IDictionary<string, string> _errorMsgs = new Dictionary<string, string>();
        private readonly ISession _session;
        private readonly Action _valuesWritten;
        private readonly DeviceSettings _deviceSettings;

        internal delegate void AddParametersDelegate(string[] parameterNames, IList values, Dictionary<ParameterName, object> parameters,
                                                     IParameterDocument parameterDocument, CultureInfo cultureInfo, ValueStore valueStore,
                                                     IDictionary<string, string> errorMsgs);

        /// <summary>
        /// addParameters puts the parameters it resolves, and their values, in the store; names it cannot resolve or
        /// values it refuses go into the error messages.
        /// </summary>
        internal ValueWriter(string[] parameterNames, IList values, IParameterDocument parameterDocument, Action valuesWritten,
                             AddParametersDelegate addParameters, CultureInfo cultureInfo, IApplicationProtocolFactory applicationProtocolFactory)
        {
            // Each name pairs with the value at the same index, so 3 names and 2 values throw
            // before anything is resolved or sent.
            if (parameterNames.Length != values.Count)
            {
                throw new ArgumentException("One value is needed for each parameter name.");
            }

            _session = parameterDocument.Session;
            _valuesWritten = valuesWritten;
            addParameters(parameterNames, values, _parameters, parameterDocument, cultureInfo, _valueStore, _errorMsgs);

            // A base parameter is written through the derived parameter that is also being written.
            foreach (KeyValuePair<ParameterName, object> parameter in _parameters.ToList())
            {
                IParameter derivedParameter;
                if (IsBaseParameter((IParameter)parameter.Value, out derivedParameter, _parameters))
                {
                    // The loop walks a ToList copy, so removing from the map here is allowed. The
                    // check gets the live map, so an entry removed earlier in the loop is not seen
                    // by later checks.
                    _parameters.Remove(parameter.Key);
                }
            }

            // If nothing is left, because every name failed or every parameter was a base, the
            // callback runs at once. No device settings are built, the session is not checked and
            // there is no Reconnecting subscription.
            if (_parameters.Count == 0)
            {
                _valuesWritten();
                return;
            }

            _deviceSettings = GetDeviceSettings(_parameters, parameterDocument, applicationProtocolFactory);
            // A disconnected session throws instead of calling valuesWritten.
            if (!_session.IsConnected)
            {
                throw new InvalidOperationException("Device is not connected.");
            }

            // Subscribed before the first write so a reconnect during any write ends the batch.
            _session.Reconnecting += Reconnecting;
            // False means there is nothing to write, so the batch ends here. Otherwise
            // ValueWritten carries on the chain.
            if (!_deviceSettings.WriteNextSetting(_valueStore, ValueWritten))
            {
                SignalValuesWritten(_session);
            }
        }

        protected abstract bool IsBaseParameter(IParameter param, out IParameter derivedParameter, IDictionary<ParameterName, object> parameters);

        protected abstract DeviceSettings GetDeviceSettings(IDictionary parameters, IParameterDocument parameterDocument,
                                                            IApplicationProtocolFactory applicationProtocolFactory);

        /// <summary>
        /// A failed write is recorded, but the chain still goes on to the next setting rather than
        /// stopping.
        /// </summary>
        private void ValueWritten(bool successful, ParameterName name)
        {
            if (!successful)
            {
                _errorMsgs[name.EscapedName] = "The value could not be written.";
            }

            if (!_deviceSettings.WriteNextSetting(_valueStore, ValueWritten))
            {
                SignalValuesWritten(_session);
            }
        }

        /// <summary>
        /// Ends the batch with a connection error however many settings were already written.
        /// </summary>
        private void Reconnecting(ISession session)
        {
            _errorMsgs[UnknowParameterNameFlag] = "Connection Lost";
            SignalValuesWritten(session);
        }

        private void SignalValuesWritten(ISession session)
        {
            // Unsubscribed before reporting so a later reconnect does not report this batch again.
            session.Reconnecting -= Reconnecting;
            _valuesWritten();
        }
    }
}
