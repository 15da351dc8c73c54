/*
 * Base class for opening device sessions on a named network. CreateSession chooses a SID provider
 * from the path and looks up the network, starting a shared serial host when the name is a local
 * serial port. It then lets the subclass configure the network through ConfigureNetwork and
 * constructs the Session, rethrowing any exception the session recorded. A hidden form created on
 * first use acts as the dispatcher for the network lookup and for each session. Dispose closes the
 * form, the serial client and every created network.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Obtanix.DataAccess;
using Obtanix.Servlink.Serial;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit;
using Obtanix.ToolKit.Communications;
using Obtanix.ToolKit.SidSelection;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.LegacyUISerialization;

namespace Obtanix.Automation
{
    /// <summary>
    /// Describes a network on which devices may be located.
    /// Provides the ability to access devices on specific subnets.
    /// </summary>
    public abstract class Network : IDisposable 
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Built once, on the first lookup, with whatever serial client exists at that moment. A
        /// serial client activated later is not passed to the collection that already exists.
        /// </summary>
        private NetworkCollection _networks;
        /// <summary>
        /// Set only when a requested network name matches a local serial port name.
        /// </summary>
        private SharedSerialClient _sharedSerialClient;
        private Form _dispatcher;

        public Network(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Closes the dispatcher form, then the serial client, then each network; members that were
        /// never created are skipped.
        /// </summary>
        public void Dispose()
        {
            if (_dispatcher != null)
            {
                _dispatcher.Close();
            }

            if (_sharedSerialClient != null)
            {
                _sharedSerialClient.Close();
            }

            if (_networks != null)
            {
                // Each INetwork is cast to IDisposable, so an implementation that is not
                // disposable makes the cast throw.
                foreach (INetwork network in _networks)
                {
                    ((IDisposable)network).Dispose();
                }
            }
		}

        private NetworkCollection GetNetworks(ISynchronizeInvoke synchronizingObject)
        {
            if (_networks == null)
            {
	            _networks = NetworkCollection.CreateNetworks(synchronizingObject, _sharedSerialClient, _serviceProvider);
            }

            return _networks;
        }

        private INetwork GetNetwork(string networkName, ISynchronizeInvoke synchronizingObject)
        {            
            // start a Servlink3 com-shared host if required
            if (SerialPort.GetPortNames().Contains(networkName))
            {
                // For a name such as "COM3" that is among the local serial ports, a shared serial
                // host is activated synchronously before the collection is built.
                _sharedSerialClient = SharedSerialHostActivation.ActivateHostSync(synchronizingObject);
            }

            INetwork network = GetNetworks(synchronizingObject)[networkName];

            // A missing network and one that reports CanConnect false both raise the same
            // ArgumentException. The second argument fills the paramName slot with "networkName="
            // plus the name.
            if (network == null || !network.CanConnect)
            {
                throw new ArgumentException("The specified network is not available", "networkName=" + networkName);
            }
            return network;
        }

        /// <summary>
        /// Created on first access. Show creates the window handle, which the form needs before it
        /// can marshal calls as ISynchronizeInvoke. Minimized with no taskbar entry keeps the form
        /// out of sight.
        /// </summary>
        private Form Dispatcher
        {
            get
            {
                if (_dispatcher == null)
                {
                    _dispatcher = new Form();
                    _dispatcher.ShowInTaskbar = false;
                    _dispatcher.WindowState = FormWindowState.Minimized;
                    _dispatcher.Show();
                }
                return _dispatcher;
            }
        }

        // For now, SID-files must reside in folders or sealed tool files.
		protected Session CreateSession(string deviceId, string sidPath, string networkName, object securityCredentials)
        {
            // A path ending in .wstool is opened as a sealed tool; any other path must be an
            // existing SID folder. For example, C:\x\Pump.wstool goes to the sealed tool branch
            // and C:\sids goes to the folder branch.
            ISidDocumentProvider sidProvider = IsSealedToolPath(sidPath)
                ? (ISidDocumentProvider)SidProviderFromSealedTool(sidPath)
                : (ISidDocumentProvider)SidProviderFromFolder(sidPath);
            return CreateSession(deviceId, sidProvider, networkName, securityCredentials);
        }
        
        /// <summary>
        /// This function creates a new session
        /// </summary>
        protected Session CreateSession(string deviceId, ISidDocumentProvider sidProvider, string networkName, object securityCredentials)
        {
            // The same dispatcher form serves as the synchronizing object for the network lookup
            // and as the session's dispatcher.
            INetwork network = GetNetwork(networkName, Dispatcher);
            // The subclass hook runs before the Session is constructed, so the session starts on
            // the configured network.
            ConfigureNetwork(network);

            var session = new Session(network, deviceId, sidProvider, securityCredentials, Dispatcher, _serviceProvider);

            // The Session stores a construction failure instead of throwing it; it is rethrown
            // here so callers never receive a failed session.
            if (session.Exception != null)
            {
                throw session.Exception;
            }

            return session;
        }

        /// <summary>
        /// Check to see if the file path points to a "sealed" tool.
        /// For example: *.wstool rather than *.wtool
        /// </summary>
        private static bool IsSealedToolPath(string sidFilePath)
        {
            // The comparison is case-sensitive, so a path ending in ".WSTOOL" is treated as a
            // folder.
            return Path.HasExtension(sidFilePath) && Path.GetExtension(sidFilePath).Equals(".wstool");
        }

        /// <summary>
        /// Get the SID file from the given path.
        /// </summary>
        private static ISidDocumentProvider SidProviderFromFolder(string sidFilePath)
        {
            if (!Directory.Exists(sidFilePath))
            {
                throw new ArgumentException("Invalid SID folder path: " + sidFilePath);
            }
            // The folder is wrapped as the single search path of a SidFileStore.
            return new SidFileStore(null, new[] { sidFilePath });
        }

        /// <summary>
        /// Get a SID file from a "sealed" tool.
        /// </summary>
        private static ISidDocumentProvider SidProviderFromSealedTool(string sidFilePath)
        {
            if (!File.Exists(sidFilePath))
            {
                throw new ArgumentException("Invalid sealed tool path: " + sidFilePath);
            }
            // The file name without its extension becomes the document name.
            return SealedToolDocument.Open(sidFilePath, Path.GetFileNameWithoutExtension(sidFilePath), 
                // sealed tool will not have UI data
                (int version) => new ToolKitDocumentSerializationContext(version, new LegacyUIDeserializer()));
        }

        /// <summary>
        /// Subclasses apply their address and protocol choices here before each session is created.
        /// </summary>
        protected abstract void ConfigureNetwork(INetwork network);
    }
}
