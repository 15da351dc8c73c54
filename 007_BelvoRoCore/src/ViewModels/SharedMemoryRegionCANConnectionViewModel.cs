/*
 * Wraps a SharedMemoryRegionCANConnection for data binding, passing Channel, InitializeAccess and
 * BaudRate straight through to the connection while IsEnabled lives only in this view model. Any
 * PropertyChanged raised by the connection is re-raised here under the same property name.
 * Settings round-trip through a pipe-separated string: SaveConfigurationsToString writes it, and
 * TryRestoreSettingsFromConfigurationString applies it only when its channel equals the
 * connection's current channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MotoSim.Core.CAN;
using Obtanix.SharedMemoryRegions.Network;

namespace BelvoRo.Core.ViewModels
{
	public sealed class SharedMemoryRegionCANConnectionViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Held here only; nothing in this class writes it to the connection.
		/// </summary>
		private bool mIsEnabled;
		private SharedMemoryRegionCANConnection mConnection;
		
		public bool IsEnabled
		{
			get{ return mIsEnabled; }
			set
			{
				mIsEnabled = value;
				UpdateProperty("IsEnabled");
			}
		}

		public string Channel
		{
			// Reads and writes go to the connection, so a null connection passed to the
			// constructor fails at the event subscription there, before any property is used.
			get{ return mConnection.Channel; }
			set
			{
				mConnection.Channel = value;
				// If the connection also raises PropertyChanged for "Channel", the forwarded copy
				// means listeners see the change twice.
				UpdateProperty("Channel");
			}
		}

		public bool InitializeAccess
		{
			get{ return mConnection.InitializeAccess; }
			set
			{
				mConnection.InitializeAccess = value;
				UpdateProperty("InitializeAccess");
			}
		}

		public CANBaudRate BaudRate
		{
			get
			{
				int baudrate = mConnection.BaudRate;
				switch (baudrate)
				{
					// Both bit/s and kbit/s values are accepted, so 500000 and 500 both read as
					// Rate500Kbps. Any other rate reads as the enum's default value.
					case 125000:
					case 125: return CANBaudRate.Rate125Kbps;
					case 250000:
					case 250: return CANBaudRate.Rate250Kbps;
					case 500000:
					case 500: return CANBaudRate.Rate500Kbps;
					case 1000000:
					case 1000: return CANBaudRate.Rate1Mbps;
					default: return default(CANBaudRate);
				}
			}
			set
			{
				switch (value)
				{
					case CANBaudRate.Rate125Kbps: mConnection.BaudRate = 125000; break;
					case CANBaudRate.Rate250Kbps: mConnection.BaudRate = 250000; break;
					case CANBaudRate.Rate500Kbps: mConnection.BaudRate = 500000; break;
					case CANBaudRate.Rate1Mbps: mConnection.BaudRate = 1000000; break;
					// Any value outside the four named members is stored as 250000. Round trip:
					// Rate500Kbps stores 500000, which the getter maps back to Rate500Kbps.
					default: mConnection.BaudRate = 250000; break;
				}
				UpdateProperty("BaudRate");
			}
		}

		public SharedMemoryRegionCANConnection Connection
		{
			get{ return mConnection;}
		}

		public SharedMemoryRegionCANConnectionViewModel(SharedMemoryRegionCANConnection connection)
		{
			mConnection = connection;
			mIsEnabled = false;

			mConnection.PropertyChanged += OnConnectionPropertyChanged;
		}

		private void OnConnectionPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			// The name is passed on unchanged, so only connection properties whose names match a
			// property here refresh bindings.
			UpdateProperty(e.PropertyName);
		}

		private void UpdateProperty(String propertyName)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public string SaveConfigurationsToString()
		{
			// Gives e.g. "Channel: X|IsEnabled: True|InitializeAccess: False|BaudRate: Rate500Kbps". The
			// restore method splits on '|' and keeps the text after the first ':' of each field,
			// so field order and separators must match.
			string save = String.Format("Channel: {0}|IsEnabled: {1}|InitializeAccess: {2}|BaudRate: {3}",
											Channel, IsEnabled, InitializeAccess, BaudRate);
			return save;
		}

		/// <summary>
		/// Returns false when the channel differs and on any exception: a null string, fewer than
		/// four '|' fields, or a value that is not a bool or a CANBaudRate name (matched
		/// case-insensitively). All three values are parsed before any is assigned, so a failed
		/// parse leaves current settings untouched.
		/// </summary>
		public bool TryRestoreSettingsFromConfigurationString(string configuration)
		{
			try
			{
				var data = configuration.Split('|');
				// IndexOf returns -1 when a field has no ':', so Remove(0, 0) keeps the whole
				// field; "Channel: CAN1" becomes "CAN1".
				var channel = data[0].Remove(0, data[0].IndexOf(':') + 1).Trim();
				if (channel.Equals(Channel))
				{
					var isEnabled = Boolean.Parse(data[1].Remove(0, data[1].IndexOf(':') + 1).Trim());
					var initializeAccess = Boolean.Parse(data[2].Remove(0, data[2].IndexOf(':') + 1).Trim());
					var barudrate = (CANBaudRate)Enum.Parse(typeof(CANBaudRate), data[3].Remove(0, data[3].IndexOf(':') + 1).Trim(), true);
					IsEnabled = isEnabled;
					InitializeAccess = initializeAccess;
					BaudRate = barudrate;
					return true;
				}
				else
					return false;
			}
			catch
			{
			}
			return false;
		}

	}
}
