/*
 * Reads a set of device parameters by driving a SettingsSaver one setting at a time into an
 * in-memory ValueStore, then invokes the supplied callback when the saver runs out of settings or
 * the session begins reconnecting. The constructor resolves each name through the supplied
 * delegate, builds the saver, subscribes to Reconnecting and starts the first read. Each completed
 * read chains the next through ValueRead. Subclasses decide how the saver is built, how failed
 * reads are recorded and how stored values become the returned collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obtanix.Settings;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
	internal abstract class ValueReader
	{
		private const string UnknowParameterNameFlag = "Unknown";
		private readonly ValueStore _valueStore = new ValueStore();
		private readonly SettingsSaver _valueSaver;
		private readonly ISession _session;
		private readonly Dictionary<ParameterName, object> _parameters = new Dictionary<ParameterName, object>();
		private readonly IDictionary<string, string> _errorMsgs = new Dictionary<string, string>();
		private readonly Action _valuesRead;
		private readonly int _requestedCount;
		private readonly string[] _parameterNames;

		internal delegate void AddParameterDelegate(string parameterName, Dictionary<ParameterName, object> parameters, IParameterDocument parameterDocument,
		                                            IDictionary<string, string> errorMsgs);

		internal ValueReader(string[] parameterNames, IParameterDocument parameterDocument, Action valuesRead,
							AddParameterDelegate addParameter, IApplicationProtocolFactory applicationProtocolFactory)
		{
			_session = parameterDocument.Session;
			_valuesRead = valuesRead;
			_requestedCount = parameterNames.Length;
			_parameterNames = parameterNames;
			foreach (string parameterName in parameterNames)
			{
				// A null or empty name throws before any read starts, even if earlier names were
				// already added.
				if(string.IsNullOrEmpty(parameterName))
				{
					throw new ArgumentException("One or more parameter names are null.");
				}
				addParameter(parameterName, _parameters, parameterDocument, _errorMsgs);
			}

			// With nothing resolved, the callback runs here, and construction still continues.
			if (_parameters.Count == 0)
			{
				_valuesRead();
			}

			_valueSaver = GetSettingsSaver(_parameters, parameterDocument, applicationProtocolFactory);
			// Pointing the saver at the store keeps read values in memory for Values to collect.
			_valueSaver.File = _valueStore;

			if (!_session.IsConnected)
			{
				throw new InvalidOperationException("Device is not connected.");
			}

			// Subscribing after the connection check means a throw above leaves no handler
			// attached.
			_session.Reconnecting += Reconnecting;

			_valueSaver.SaveNextSetting(ValueRead);
		}
			

		public ICollection Values
		{
			get
			{
				return GetValues(_valueStore, _parameterNames, _errorMsgs);
			}
		}

		public int RequestedCount
		{
			get { return _requestedCount; }
		}

		protected abstract SettingsSaver GetSettingsSaver(IDictionary parameters, IParameterDocument parameterDocument,
		                                                  IApplicationProtocolFactory applicationProtocolFactory);

		protected abstract ICollection GetValues(ValueStore valueStore, string[] parameterNames, IDictionary<string, string> errorMsgs);

		protected abstract void AddSetting(ValueStore valueStore, IDictionary parameters, ParameterName paramName);

		/// <summary>
		/// A failed read lets the subclass record that setting; passing this same method back
		/// chains the next read, and a false return means nothing remains.
		/// </summary>
		private void ValueRead(bool successful, ParameterName name)
		{
            if (!successful)
			{
				AddSetting(_valueStore, _parameters, name);
			}

			if (!_valueSaver.SaveNextSetting(ValueRead))
			{
				SignalValuesRead(_session);
			}
		}

		private void Reconnecting(ISession session)
		{
			_errorMsgs.Add(UnknowParameterNameFlag, "Connection Lost");
			SignalValuesRead(session);
		}

		/// <summary>
		/// Unsubscribing first stops a later reconnect from adding another error or signalling
		/// again.
		/// </summary>
		private void SignalValuesRead(ISession session)
		{
			session.Reconnecting -= Reconnecting;
			_valuesRead();
		}
	}
}
