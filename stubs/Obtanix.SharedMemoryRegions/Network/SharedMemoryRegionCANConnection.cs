// Stand-in for Obtanix.SharedMemoryRegions.Network.SharedMemoryRegionCANConnection, a CAN device
// connection. The CAN bus itself is this stand-in: a test or a run puts frames on a channel with
// Transmit (one frame) or TransmitRegion (a whole region), and every connected connection on that
// channel hands them to its consumers.
// Frame layout: identifier = (region number << 8) | source address; data[0] = frame index (0, 1, ...),
// data[1..] = the next up to 7 bytes of the region (frame i carries region bytes 7*i to 7*i+6).

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obtanix.SharedMemoryRegions.Common;

namespace Obtanix.SharedMemoryRegions.Network
{
	/// <summary>
	/// Receives shared memory regions on one CAN channel.
	/// </summary>
	public class SharedMemoryRegionCANConnection : INotifyPropertyChanged
	{
		private static readonly List<SharedMemoryRegionCANConnection> sConnected = new List<SharedMemoryRegionCANConnection>();

		private readonly List<SharedMemoryRegionConsumer> mConsumers = new List<SharedMemoryRegionConsumer>();
		private string mChannel;
		private bool mInitializeAccess;
		private int mBaudRate = 250000;
		private bool mIsConnected;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Channel
		{
			get { return mChannel; }
			set { mChannel = value; UpdateProperty( "Channel" ); }
		}

		public bool InitializeAccess
		{
			get { return mInitializeAccess; }
			set { mInitializeAccess = value; UpdateProperty( "InitializeAccess" ); }
		}

		/// <summary>
		/// Bit rate in bit/s.
		/// </summary>
		public int BaudRate
		{
			get { return mBaudRate; }
			set { mBaudRate = value; UpdateProperty( "BaudRate" ); }
		}

		public bool IsConnected
		{
			get { return mIsConnected; }
			private set { mIsConnected = value; UpdateProperty( "IsConnected" ); }
		}

		public void AddRegion( params SharedMemoryRegionConsumer[] consumers )
		{
			mConsumers.AddRange( consumers );
		}

		public void Connect()
		{
			if( IsConnected )
				return;
			foreach( var consumer in mConsumers )
				consumer.Start();
			lock( sConnected )
				sConnected.Add( this );
			IsConnected = true;
		}

		public void Disconnect()
		{
			if( !IsConnected )
				return;
			lock( sConnected )
				sConnected.Remove( this );
			foreach( var consumer in mConsumers )
				consumer.Stop();
			IsConnected = false;
		}

		/// <summary>
		/// Puts one frame on the CAN bus of a channel.
		/// </summary>
		public static void Transmit( string channel, uint identifier, byte[] data )
		{
			SharedMemoryRegionCANConnection[] receivers;
			lock( sConnected )
				receivers = sConnected.Where( x => x.Channel == channel ).ToArray();
			foreach( var connection in receivers )
				connection.Receive( identifier, data );
		}

		/// <summary>
		/// Puts the bytes of a region on the CAN bus of a channel, frame by frame.
		/// </summary>
		public static void TransmitRegion( string channel, int regionNumber, byte sourceAddress, byte[] regionData )
		{
			uint identifier = ( (uint)regionNumber << 8 ) | sourceAddress;
			for( int index = 0; index * SharedMemoryRegionConsumer.BYTES_PER_FRAME < regionData.Length; index++ )
			{
				int offset = index * SharedMemoryRegionConsumer.BYTES_PER_FRAME;
				int count = Math.Min( SharedMemoryRegionConsumer.BYTES_PER_FRAME, regionData.Length - offset );
				var data = new byte[count + 1];
				data[0] = (byte)index;
				Buffer.BlockCopy( regionData, offset, data, 1, count );
				Transmit( channel, identifier, data );
			}
		}

		private void Receive( uint identifier, byte[] data )
		{
			int regionNumber = (int)( ( identifier >> 8 ) & 0xFF );
			foreach( var consumer in mConsumers.Where( x => x.Region.RegionNumber == regionNumber ) )
				consumer.Receive( (byte)identifier, data );
		}

		private void UpdateProperty( string propertyName )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}
}
