/*
 * Opens device sessions over TCP/IP, for either the Servlink or the XCP protocol, and programs
 * devices over XCP. Each public method first stores the host, port and protocol factory type in
 * instance fields, then calls the base CreateSession. CreateSession calls back into
 * ConfigureNetwork, which copies those fields into the TCP network properties. The fields must
 * therefore be set before CreateSession runs, and they always hold the values of the most recent
 * call.
 */
using System;
using Obtanix.DataAccess;
using Obtanix.DataAccess.Security;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Tcp;
using Obtanix.Xcp;
using Obtanix.Xcp.Tcp;
using Obtanix.ToolKit;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.LegacyUISerialization;
using Obtanix.ToolKit.SidSelection;
using Obtanix.Servlink;
using Obtanix.Servlink.Tcp;
using IpAddresses = Obtanix.Tcp.NetworkProperties.DeviceIdentifier;
using SupportedProto = Obtanix.Tcp.ITcpApplicationProtocolFactory;

[assembly: CLSCompliant(true)]

namespace Obtanix.Automation
{
    /// <summary>
    /// Model a service located on a computer, at a particular port.
    /// </summary>
    public class IpNetwork : Network
    {
        private enum SupportedProtocols 
        { 
            Servlink, 
            XCP 
        }

		/// <summary>
		/// Host of the single target device; ConfigureNetwork pairs it with _port to build the
		/// device identifier.
		/// </summary>
		private string _hostAddress;
		/// <summary>
		/// Protocol factory type to select. ConfigureNetwork compares it for exact equality with
		/// each listed protocol's runtime type, so a subclass of the factory would not match.
		/// </summary>
		private Type _protocol;
		/// <summary>
		/// Default port, which the Servlink sessions reset to.
		/// </summary>
		private const int DefaultPort = 666;
		/// <summary>
		/// The Servlink methods reset the port to this value; the XCP methods overwrite it with the
		/// caller's port.
		/// </summary>
		private int _port = DefaultPort;

        /// <summary>
        /// The provider is handed to the base class, which passes it on to the network collection
        /// and to every session.
        /// </summary>
        internal IpNetwork(IServiceProvider serviceProvider) : base(serviceProvider)
        {

		}

        /// <summary>
        /// Servlink session with account credentials. The device id is empty, and sidLocation may
        /// be either a SID folder or a .wstool sealed tool path.
        /// </summary>
        public Session CreateServlinkTcpSession(string hostAddress, string sidLocation, string accountName, string password)
        {
            _hostAddress = hostAddress;
            _port = DefaultPort;
            _protocol = typeof(Servlink.Tcp.ApplicationProtocolFactory);
            return CreateSession(String.Empty, sidLocation, "TCP/IP", new AccountBasedSecurityCredentials(accountName, password));
        }

        /// <summary>
        /// Servlink session that authenticates with a security level and a password instead of an
        /// account.
        /// </summary>
        public Session CreateServlinkTcpSession(string hostAddress, string sidLocation, string password, int securityLevel)
        {
            _hostAddress = hostAddress;
            _port = DefaultPort;
            _protocol = typeof(Servlink.Tcp.ApplicationProtocolFactory);
            return CreateSession(String.Empty, sidLocation, "TCP/IP", new SecurityCredentials(securityLevel, password));
        }

        /// <summary>
        /// XCP session with null credentials, on the caller's port rather than the default one.
        /// </summary>
        public Session CreateXcpTcpSession(string hostAddress, int port, string sidPath)
        {
            _hostAddress = hostAddress;
            _port = port;
            _protocol = typeof(Xcp.Tcp.ApplicationProtocolFactory);
            return CreateSession(String.Empty, sidPath, "TCP/IP", null);
        }

        /// <summary>
        /// XCP session that authenticates with a security level and a password.
        /// </summary>
        public Session CreateXcpTcpSession(string hostAddress, int port, string sidPath, string password, int securityLevel)
        {
            _hostAddress = hostAddress;
            _port = port;
            _protocol = typeof(Xcp.Tcp.ApplicationProtocolFactory);
            return CreateSession(String.Empty, sidPath, "TCP/IP", new SecurityCredentials(securityLevel, password));
        }

        /// <summary>
        /// Loads an application file into the device over a session that has no SID provider. The
        /// using block disposes the session even when LoadApplication throws.
        /// </summary>
        public void ProgramDeviceXcp(string filePath, string hostAddress, int port, Action<Progress> progressUpdated, string securityDllPath)
        {
            _hostAddress = hostAddress;
            _port = port;
            _protocol = typeof(Xcp.Tcp.ApplicationProtocolFactory);
            
            // The cast picks the CreateSession overload that takes a provider directly, which
            // skips the SID path lookup that a string argument would trigger.
            using (Session session = CreateSession(String.Empty, (ISidDocumentProvider)null, "TCP/IP", null))
            {
                session.LoadApplication(filePath, securityDllPath, progressUpdated);
            }
        }

		/// <summary>
		/// The session is still created with null credentials; the password goes only to
		/// LoadApplication.
		/// </summary>
		public void ProgramDeviceXcp(string filePath, string hostAddress, int port, Action<Progress> progressUpdated, string securityDllPath, string password)
		{
			_hostAddress = hostAddress;
			_port = port;
			_protocol = typeof(Xcp.Tcp.ApplicationProtocolFactory);
			
			using (Session session = CreateSession(String.Empty, (ISidDocumentProvider)null, "TCP/IP", null))
			{
				session.LoadApplication(filePath, securityDllPath, password, progressUpdated);
			}
		}

		/// <summary>
		/// A null adapter becomes a null progress action through the ?. operator.
		/// </summary>
		public void ProgramDeviceXcp(string filePath, string hostAddress, int port, ProgressAdapter progressAdapter, string securityDllPath)
		{
			ProgramDeviceXcp(filePath, hostAddress, port, progressAdapter?.ProgressAction, securityDllPath);
		}

		public void ProgramDeviceXcp(string filePath, string hostAddress, int port, ProgressAdapter progressAdapter, string securityDllPath, string password)
		{
			ProgramDeviceXcp(filePath, hostAddress, port, progressAdapter?.ProgressAction, securityDllPath, password);
		}

		[Obsolete
			("This method is deprecated and will be removed in a future version. " +
			 "Please use the other IpNetwork.ProgramDeviceXcp method.")]
		public void ProgramDeviceXcp(string filePath, string hostAddress, int port, Action<Progress> progressUpdated)
		{
		    // Forwards with a null security DLL path.
		    ProgramDeviceXcp(filePath, hostAddress, port, progressUpdated, null);
		}

        protected override void ConfigureNetwork(INetwork network)
        {
            IpAddresses[] addresses = new[] { new IpAddresses(_hostAddress, _port) };
            ((Obtanix.Tcp.NetworkProperties)network.Properties).LastConnectedDeviceIdsForSelectedProtocol = addresses;
            
            /*
             * Loop through the list of supported protocols, picking up the one that matches
             * what was selected by the calling method.
             */
            foreach (SupportedProto proto in ((Obtanix.Tcp.NetworkProperties)network.Properties).Protocols)
            {
                // If no listed protocol matches, SelectedProtocol keeps whatever value it had
                // before.
                if (proto.GetType().Equals(_protocol))
                {
                    ((Obtanix.Tcp.NetworkProperties)network.Properties).SelectedProtocol = proto;
                    // The first match wins.
                    break;
                }
            }
        }

    }
}
