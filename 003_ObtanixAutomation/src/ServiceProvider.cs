using System;
using Obtanix.DataAccess;

namespace Obtanix.Automation
{
	/// <summary>
	/// A provider of services used by network objects.
	/// The use of the provider should be limited to the creation of objects
	/// for the lifetime of the APIs internal process.  The single instance
	/// of the provider can be used to create network objects, then be disposed
	/// of.  If it is left around beyond these two points, you will have memory leaks.
	/// </summary>
	internal class ServiceProvider : IServiceProvider, INetworkPropertiesStore
	{
		public event Action NetworkPropertiesChanged;
		private static ServiceProvider _singleton;
		
        private ServiceProvider()
		{
		}

		/// <summary>
		/// Lazy creation is not locked, so two threads calling this at the same time may each build
		/// an instance.
		/// </summary>
		public static ServiceProvider Singleton
		{
			get
			{
				if (_singleton == null)
				{
					_singleton = new ServiceProvider();
				}
				return _singleton;
			}
		}

		#region IServiceProvider Members

		/// <summary>
		/// Only INetworkPropertiesStore is served; any other type gives null.
		/// </summary>
		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(INetworkPropertiesStore))
				return this;
			return null;
		}

		/// <summary>
		/// Properties are never stored, so the defaults are always returned.
		/// </summary>
		public INetworkProperties GetNetworkProperties(string networkName, INetworkProperties defaultProperties)
		{
			return defaultProperties;
		}

		public void SaveNetworkProperties(string networkName, INetworkProperties properties)
		{
		}

		public String GetLastUsedNetworkName()
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
