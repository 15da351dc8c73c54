using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Security;
using Obtanix.Sid;

namespace Obtanix.Automation
{
    public class Session : IDisposable
    {
        /// <summary>How long the constructor waits for the device to answer.</summary>
        internal static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        private ISession _session;
        private ISidDocument _sidDocument;

        /// <summary>
        /// Connects before it returns, letting the dispatcher run the protocol's callbacks meanwhile. Credentials
        /// for an account (AccountBasedSecurityCredentials) are given when the device asks for them.
        /// </summary>
        internal Session(INetwork network, string deviceId, ISidDocumentProvider sidProvider, object securityCredentials,
                         ISynchronizeInvoke dispatcher, IServiceProvider serviceProvider)
        {
            var properties = network.Properties as Obtanix.Tcp.NetworkProperties;
            if (properties == null || properties.SelectedProtocol == null || properties.LastConnectedDeviceIdsForSelectedProtocol.Length == 0)
            {
                Exception = new NotSupportedException("Sessions are made only with a device on the TCP/IP network in this build.");
                return;
            }

            Obtanix.Tcp.NetworkProperties.DeviceIdentifier device = properties.LastConnectedDeviceIdsForSelectedProtocol[0];
            bool finished = false;
            properties.SelectedProtocol.CreateSession(device, dispatcher,
                (connection, credentialsSupplied) => credentialsSupplied(securityCredentials as AccountBasedSecurityCredentials),
                session => { _session = session; finished = true; },
                (exception, connection) => { Exception = exception; finished = true; });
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

        public void LoadApplication(string filePath, string securityDllPath, Action<Progress> progressUpdated)
        {
            ProgramDevice();
        }

        public void LoadApplication(string filePath, ISecurityPasswordProvider securityPasswordProvider, Action<Progress> progressUpdated)
        {
            ProgramDevice();
        }

        public void LoadApplication(string filePath, string securityDllPath, string password, Action<Progress> progressUpdated)
        {
            ProgramDevice();
        }

        /// <summary>Neither device stand-in of this build can be programmed, so programming is refused.</summary>
        private static void ProgramDevice()
        {
            throw new NotSupportedException("Programming a device application is not part of this build.");
        }

        public void LoadSettings(string filePath, bool strictCompatibility)
        {
            Exception = new NotSupportedException("Writing settings to a device is not part of this build.");
        }

        public void SaveSettings(string filePath, string[] settingsGroupNames, string notes)
        {
            Exception = new NotSupportedException("Reading settings from a device is not part of this build.");
        }

        public bool DeviceSettingsMatch(string filePath, string[] settingsGroupNames)
        {
            Exception = new NotSupportedException("Comparing settings with a device is not part of this build.");
            return false;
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
