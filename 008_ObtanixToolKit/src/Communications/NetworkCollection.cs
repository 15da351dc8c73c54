/*
 * Builds the set of communication networks a tool can use and looks them up by name.
 * CreateNetworks adds one TCP network and, only when a shared serial client is given, one serial
 * network per port name the system reports. The TCP network's properties start from the TCP
 * protocol factories found in the application's Obtanix.*.dll files. When an
 * INetworkPropertiesStore service is available, the store's result replaces them. The private
 * constructor leaves CreateNetworks as the only way to get an instance; the indexer returns null
 * for unknown names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using Obtanix.DataAccess;
using Obtanix.Servlink.Serial;
using Obtanix.Tcp;

namespace Obtanix.ToolKit.Communications
{
    public class NetworkCollection : IEnumerable<INetwork>
    {
        readonly Dictionary<string, INetwork> _networks = new Dictionary<string, INetwork>();

        NetworkCollection()
        {
        }

        public static NetworkCollection CreateNetworks(ISynchronizeInvoke synchronizingObject, SharedSerialClient sharedSerialClient, IServiceProvider serviceProvider)
        {
            var store = (INetworkPropertiesStore)serviceProvider.GetService(typeof(INetworkPropertiesStore));
            var networks = new NetworkCollection();
            INetworkProperties tcpProperties = new NetworkProperties(TcpProtocols());
            // The store receives the freshly built properties along with the name, and whatever it
            // returns is used from then on.
            tcpProperties = store != null ? store.GetNetworkProperties(TcpNetwork.Name, tcpProperties) : tcpProperties;
            // The cast requires the store to return a NetworkProperties; any other
            // INetworkProperties makes it throw InvalidCastException.
            networks._networks.Add(TcpNetwork.Name, new TcpNetwork((NetworkProperties)tcpProperties, synchronizingObject));
            if (sharedSerialClient != null)
            {
                foreach (string port in SerialPort.GetPortNames())
                    networks._networks[port] = new ServlinkSerialNetwork(port, sharedSerialClient, synchronizingObject);
            }
            return networks;
        }

        /// <summary>The network of that name, or null.</summary>
        public INetwork this[string name]
        {
            get
            {
                INetwork network;
                return _networks.TryGetValue(name, out network) ? network : null;
            }
        }

        public IEnumerator<INetwork> GetEnumerator()
        {
            return _networks.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// One instance of each public TCP/IP protocol class with a parameterless constructor, from the protocol
        /// assemblies (Obtanix.*.dll) in the application's folder, whether or not they are loaded yet.
        /// </summary>
        static IList<ITcpApplicationProtocolFactory> TcpProtocols()
        {
            // Every matching file is loaded, so a file that is not an assembly makes the whole
            // call throw; ordering by FullName keeps the protocol list in a stable order.
            return Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Obtanix.*.dll").Select(file => Assembly.Load(AssemblyName.GetAssemblyName(file))).SelectMany(LoadableTypes)
                .Where(type => type.IsPublic && !type.IsAbstract && typeof(ITcpApplicationProtocolFactory).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(type => type.FullName)
                .Select(type => (ITcpApplicationProtocolFactory)Activator.CreateInstance(type)).ToList();
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // For types that failed to load, the exception's Types array holds null, so only
                // the types that did load are kept.
                return e.Types.Where(type => type != null);
            }
        }
    }
}
