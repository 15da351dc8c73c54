using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Security;
using Obtanix.Servlink.Serial;
using Obtanix.Settings;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Automation
{
    /// <summary>
    /// A session with one device, through the network's selected protocol, and the SID of the device's application:
    /// it loads a settings file's values into the device, saves the device's settings to a file, compares them with a
    /// file's, and programs the device's application. A settings job's failure is kept in Exception, not thrown;
    /// programming's is thrown.
    /// </summary>
    public class Session : IDisposable
    {
        /// <summary>How long the constructor waits for the device to answer.</summary>
        internal static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        /// <summary>How long a settings job waits for the device to answer.</summary>
        internal static TimeSpan SettingsTimeout = TimeSpan.FromSeconds(30);

        private ISession _session;
        private ISidDocument _sidDocument;

        /// <summary>
        /// Connects before it returns, letting the dispatcher run the protocol's callbacks meanwhile: on a serial
        /// Servlink network with the device on its line, on the TCP/IP network with the device its properties name,
        /// through the protocol they select. Credentials for an account (AccountBasedSecurityCredentials) are given
        /// when the device asks for them.
        /// </summary>
        internal Session(INetwork network, string deviceId, ISidDocumentProvider sidProvider, object securityCredentials,
                         ISynchronizeInvoke dispatcher, IServiceProvider serviceProvider)
        {
            bool finished = false;
            Action<ISession> created = session => { _session = session; finished = true; };
            var serialNetwork = network as ServlinkSerialNetwork;
            var properties = network.Properties as Obtanix.Tcp.NetworkProperties;
            string device;
            if (serialNetwork != null)
            {
                device = "on the serial line";
                new Obtanix.Servlink.Serial.ApplicationProtocolFactory().CreateSession(serialNetwork.Client, dispatcher, created,
                    exception => { Exception = exception; finished = true; });
            }
            else if (properties != null && properties.SelectedProtocol != null && properties.LastConnectedDeviceIdsForSelectedProtocol.Length > 0)
            {
                device = properties.LastConnectedDeviceIdsForSelectedProtocol[0].ToString();
                properties.SelectedProtocol.CreateSession(properties.LastConnectedDeviceIdsForSelectedProtocol[0], dispatcher,
                    (connection, credentialsSupplied) => credentialsSupplied(securityCredentials as AccountBasedSecurityCredentials),
                    created, (exception, connection) => { Exception = exception; finished = true; });
            }
            else
            {
                Exception = new NotSupportedException("A session is made only with a device on the TCP/IP network or a serial Servlink network.");
                return;
            }

            WaitFor(() => finished, ConnectTimeout);
            if (!finished)
            {
                Exception = new TimeoutException("The device " + device + " did not answer.");
                return;
            }

            if (_session != null)
            {
                _session.Disposed += s => Exception = Exception ?? new InvalidOperationException("The connection to the device is lost.");
                SelectSid(sidProvider);
                if (Exception != null)
                {
                    Dispose();
                }
            }
        }

        /// <summary>The failure of the last operation; null when it succeeded.</summary>
        public Exception Exception { get; private set; }

        /// <summary>Called once when the session is disposed.</summary>
        public Action<Session> Disposed { get; set; }

        /// <summary>
        /// The device's application names its SID specification (a Servlink device through its application
        /// identifier).
        /// </summary>
        private void SelectSid(ISidDocumentProvider sidProvider)
        {
            var servlinkSession = _session as Obtanix.Servlink.ISession;
            if (sidProvider == null || servlinkSession == null)
            {
                return;
            }

            string specification = servlinkSession.ApplicationId.ToString();
            _sidDocument = sidProvider.GetFirstCompatibleSidDocuments(new[] { specification }).Find(sid => sid != null);
            if (_sidDocument == null)
            {
                Exception = new ArgumentException("No SID found for the device's application " + specification);
            }
        }

        /// <summary>Programs an XCP device, unlocked through the seed &amp; key library when one is given.</summary>
        public void LoadApplication(string filePath, string securityDllPath, Action<Progress> progressUpdated)
        {
            LoadApplication(filePath, securityDllPath, null, progressUpdated);
        }

        /// <summary>Programs a Servlink device; the provider gives the passwords of the security levels it needs.</summary>
        public void LoadApplication(string filePath, ISecurityPasswordProvider securityPasswordProvider, Action<Progress> progressUpdated)
        {
            IConnection connection = ((Obtanix.Servlink.ISession)_session).Connection;
            Program(progressUpdated, (progress, finished) => ApplicationLoader.LoadApplication(connection, filePath, securityPasswordProvider, progress, finished));
        }

        public void LoadApplication(string filePath, string securityDllPath, string password, Action<Progress> progressUpdated)
        {
            var session = (Obtanix.Xcp.Session)_session;
            Program(progressUpdated, (progress, finished) => ApplicationLoader.LoadApplication(session, filePath, securityDllPath, password, progress, finished));
        }

        /// <summary>
        /// Starts the SDK's programming call and runs the dispatcher until it finishes or the connection is lost,
        /// passing its progress on; a failure is thrown.
        /// </summary>
        private void Program(Action<Progress> progressUpdated, Action<ProgressDelegate, Action<Exception>> load)
        {
            bool finished = false;
            Exception failure = null;
            load((total, count) =>
                {
                    progressUpdated?.Invoke(new Progress { Message = "Loading application", Count = count, TotalCount = (int)total });
                    return false;
                },
                exception => { failure = exception; finished = true; });
            WaitFor(() => finished || !_session.IsConnected, TimeSpan.MaxValue);
            if (!finished)
            {
                failure = new InvalidOperationException("The connection to the device is lost.");
            }

            if (failure != null)
            {
                throw failure;
            }
        }

        /// <summary>
        /// Writes the settings file's values into the device. With strictCompatibility the file must describe each
        /// setting as the device's SID does, else only be for the SID's specification. The device's values are read
        /// first, as a Servlink array is written whole over the elements read.
        /// </summary>
        public void LoadSettings(string filePath, bool strictCompatibility)
        {
            Exception = null;
            try
            {
                ParameterDocument document = Document();
                using (SettingsFile file = ReadSettingsFile(filePath, strictCompatibility))
                {
                    Dictionary<ParameterName, object> parameters = DeviceParameters(document, file);
                    ReadSettings(document, parameters);
                    var values = new ValueStore();
                    foreach (IParameter setting in file)
                    {
                        AddSetting(values, setting);
                    }

                    var empty = new Dictionary<ParameterName, object>();
                    var deviceSettings = new DeviceSettings(document, parameters, empty, empty, empty, empty, document.SidDocument, null);
                    RunSettings(settingWritten => deviceSettings.WriteNextSetting(values, settingWritten), "The device did not take the values of: ");
                }
            }
            catch (Exception e)
            {
                Exception = e;
            }
        }

        /// <summary>
        /// Reads the device's settings of the named groups (every group when null) and writes them, with the notes,
        /// to a settings file for the device's SID.
        /// </summary>
        public void SaveSettings(string filePath, string[] settingsGroupNames, string notes)
        {
            Exception = null;
            try
            {
                ParameterDocument document = Document();
                using (var file = new SettingsFile(_sidDocument, Groups(settingsGroupNames)))
                {
                    ValueStore values = ReadSettings(document, DeviceParameters(document, file));
                    foreach (IParameter setting in file)
                    {
                        SetValue(setting, values.GetValues(setting.Name));
                    }

                    file.Notes = notes;
                    file.FilePath = filePath;
                    string failure = null;
                    file.Save(() => { }, reason => failure = reason, null);
                    if (failure != null)
                    {
                        throw new IOException("The settings file could not be saved: " + failure);
                    }
                }
            }
            catch (Exception e)
            {
                Exception = e;
            }
        }

        /// <summary>
        /// True when the device holds the values the settings file has for the named groups (every group when null).
        /// The file must be for the device's SID's specification.
        /// </summary>
        public bool DeviceSettingsMatch(string filePath, string[] settingsGroupNames)
        {
            Exception = null;
            try
            {
                ParameterDocument document = Document();
                using (SettingsFile file = ReadSettingsFile(filePath, false))
                using (var groups = new SettingsFile(_sidDocument, Groups(settingsGroupNames)))
                {
                    List<IParameter> settings = file.Where(setting => groups.GetIParameter(setting.Name) != null).ToList();
                    ValueStore deviceValues = ReadSettings(document, DeviceParameters(document, settings));
                    var fileValues = new ValueStore();
                    settings.ForEach(setting => AddSetting(fileValues, setting));
                    return settings.All(setting => deviceValues.GetValues(setting.Name).SequenceEqual(fileValues.GetValues(setting.Name)));
                }
            }
            catch (Exception e)
            {
                Exception = e;
                return false;
            }
        }

        /// <summary>The session's parameter document: the parameters of the device, described by the device's own SID.</summary>
        private ParameterDocument Document()
        {
            if (_session == null || !_session.IsConnected)
            {
                throw new InvalidOperationException("The connection to the device is lost.");
            }

            ParameterDocument document = ParameterDocument.Of(_session);
            if (document == null)
            {
                throw new NotSupportedException("The device's parameters are not available through this session's protocol.");
            }

            return document;
        }

        /// <summary>The SID's settings groups of those names; none, meaning every group, when names is null.</summary>
        private List<GroupDescriptor> Groups(string[] names)
        {
            var groups = new List<GroupDescriptor>();
            foreach (string name in names ?? new string[0])
            {
                GroupDescriptor group = _sidDocument.GroupDescriptors.Values.Cast<GroupDescriptor>().FirstOrDefault(candidate => candidate.Name == name);
                if (group == null)
                {
                    throw new ArgumentException("Settings group not found: " + name);
                }

                groups.Add(group);
            }

            return groups;
        }

        /// <summary>
        /// The settings file at the path; refused unless its version is supported and it is for the device's SID: as
        /// the SID describes each setting when strictCompatibility is set, else for the SID's specification.
        /// </summary>
        private SettingsFile ReadSettingsFile(string filePath, bool strictCompatibility)
        {
            var file = new SettingsFile(filePath);
            file.Read();
            if (!SettingsFile.IsSupportedVersion(file.Version))
            {
                throw new InvalidOperationException("Settings file version is not supported");
            }

            if (strictCompatibility ? !file.IsCompatibleWith(_sidDocument) : file.Specification != _sidDocument.Specification)
            {
                throw new InvalidOperationException("The settings file is not for the device's SID " + _sidDocument.Specification + ".");
            }

            return file;
        }

        /// <summary>
        /// The device's parameter of each setting, by name, as the device's SID (for a Servlink device its symbol
        /// table) describes it; refused when the device has no parameter of a setting's name.
        /// </summary>
        private static Dictionary<ParameterName, object> DeviceParameters(ParameterDocument document, IEnumerable<IParameter> settings)
        {
            var parameters = new Dictionary<ParameterName, object>();
            foreach (IParameter setting in settings)
            {
                var descriptor = document.SidDocument.ParameterDescriptors[setting.Name] as ParameterDescriptor;
                IParameter parameter = setting is LookupTableParameter ? document.GetTableParameter(setting.Name)
                    : descriptor == null ? null
                    : descriptor.DataTypeDescriptor is IArrayDescriptor ? document.ArrayParameter(descriptor)
                    : (IParameter)document.Parameter(descriptor);
                if (parameter == null)
                {
                    throw new InvalidOperationException("The device has no setting " + setting.Name.DisplayName + ".");
                }

                parameters.Add(setting.Name, parameter);
            }

            return parameters;
        }

        /// <summary>The device's values of the parameters, read one after another.</summary>
        private ValueStore ReadSettings(ParameterDocument document, Dictionary<ParameterName, object> parameters)
        {
            var none = new object[0];
            var saver = new SettingsSaver(parameters.Values, none, none, none, none, document.Session, null) { File = new ValueStore() };
            RunSettings(saver.SaveNextSetting, "The device's values could not be read: ");
            return saver.File;
        }

        /// <summary>
        /// Starts next setting after setting (next is false when none is left) until all are done, letting the
        /// dispatcher run the callbacks meanwhile; refused, naming them, when some failed.
        /// </summary>
        private void RunSettings(Func<Action<bool, ParameterName>, bool> next, string failure)
        {
            var failed = new List<string>();
            bool finished = false;
            Action<bool, ParameterName> settingDone = null;
            settingDone = (succeeded, name) =>
            {
                if (!succeeded)
                {
                    failed.Add(name.DisplayName);
                }

                finished |= !next(settingDone);
            };
            finished |= !next(settingDone);
            WaitFor(() => finished || !_session.IsConnected, SettingsTimeout);
            if (!_session.IsConnected)
            {
                throw new InvalidOperationException("The connection to the device is lost.");
            }

            if (!finished)
            {
                throw new TimeoutException("The device did not answer.");
            }

            if (failed.Count > 0)
            {
                throw new InvalidOperationException(failure + string.Join(", ", failed));
            }
        }

        /// <summary>A settings file's value of the setting: a lookup table's index arrays and output, else the one value.</summary>
        private static void AddSetting(ValueStore values, IParameter setting)
        {
            var table = setting as LookupTableParameter;
            if (table != null)
            {
                values.AddSetting(table.Descriptor, table.OutputArray.TextValue, table.IndexArrays.Select(index => index.TextValue).ToList());
                return;
            }

            var parameter = (IBasicOrArrayParameter)setting;
            values.AddSetting(parameter.Descriptor, parameter.TextValue);
        }

        /// <summary>Sets a settings file's setting to the values read (ValueStore's arrays).</summary>
        private static void SetValue(IParameter setting, TextValue[] values)
        {
            var table = setting as LookupTableParameter;
            IBasicOrArrayParameter[] parts = table != null ? table.Value.Arrays : new[] { (IBasicOrArrayParameter)setting };
            for (int i = 0; i < parts.Length; i++)
            {
                var array = parts[i] as IArrayParameter;
                if (array != null)
                {
                    array.WriteValues(0, values[i].Elements);
                }
                else
                {
                    ((IBasicParameter)parts[i]).WriteValue(values[i]);
                }
            }
        }

        public void Dispose()
        {
            var session = _session as IDisposable;
            _session = null;
            if (session != null)
            {
                session.Dispose();
            }

            if (_sidDocument != null)
            {
                _sidDocument.Dispose();
                _sidDocument = null;
            }

            Action<Session> disposed = Disposed;
            Disposed = null;
            if (disposed != null)
            {
                disposed(this);
            }
        }

        /// <summary>Runs the dispatcher's messages (a Form's) on this thread until done or the timeout.</summary>
        private static void WaitFor(Func<bool> done, TimeSpan timeout)
        {
            Stopwatch elapsed = Stopwatch.StartNew();
            while (!done() && elapsed.Elapsed < timeout)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
