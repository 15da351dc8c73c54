// Stand-in for Obtanix.SharedMemoryRegions.Common.SharedMemoryRegionConsumer: assembles one region
// from the region frames its connection receives (see SharedMemoryRegionCANConnection for the frame
// layout), keeps the bytes of the last complete update, and reports a complete update, a region
// that does not match its definition (ConfigurationError) or no complete update within Timeout
// milliseconds (TimeoutError).

using System;
using System.Threading;

namespace Obtanix.SharedMemoryRegions.Common
{
	/// <summary>
	/// Receives one shared memory region.
	/// </summary>
	public class SharedMemoryRegionConsumer
	{
		/// <summary>
		/// Region bytes carried by one frame, after the frame index byte.
		/// </summary>
		public const int BYTES_PER_FRAME = 7;

		private readonly object mSync = new object();
		private readonly Timer mTimer;
		private readonly byte[] mBuffer;
		private readonly byte[] mData;
		private int mNextFrame;
		private bool mIsRunning;

		public event EventHandler<EventArgs> RegionCompleteUpdateOccurred;
		public event EventHandler<EventArgs> RegionErrorOccurred;

		public SharedMemoryRegionConsumer( SharedMemoryRegion region )
		{
			Region = region;
			mBuffer = new byte[region.Size];
			mData = new byte[region.Size];
			Timeout = 1000;
			mTimer = new Timer( OnTimeout );
		}

		public SharedMemoryRegion Region { get; }

		/// <summary>
		/// Milliseconds without a complete update after which TimeoutError is set.
		/// </summary>
		public int Timeout { get; set; }

		public bool IsEnabled { get; set; }

		/// <summary>
		/// Only frames sent from this source address are taken.
		/// </summary>
		public byte SourceAddress { get; set; }

		public bool ConfigurationError { get; private set; }

		public bool TimeoutError { get; private set; }

		/// <summary>
		/// A copy of the region bytes of the last complete update.
		/// </summary>
		public byte[] Data
		{
			get
			{
				lock( mSync )
					return (byte[])mData.Clone();
			}
		}

		internal void Start()
		{
			lock( mSync )
			{
				mIsRunning = true;
				mNextFrame = 0;
				mTimer.Change( Timeout, System.Threading.Timeout.Infinite );
			}
		}

		internal void Stop()
		{
			lock( mSync )
			{
				mIsRunning = false;
				mTimer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
			}
		}

		/// <summary>
		/// Takes one frame of this region: data[0] is the frame index, the rest its region bytes.
		/// </summary>
		internal void Receive( byte sourceAddress, byte[] data )
		{
			bool complete = false;
			bool error = false;
			lock( mSync )
			{
				if( !mIsRunning || !IsEnabled || sourceAddress != SourceAddress || data.Length < 1 )
					return;

				int index = data[0];
				int offset = index * BYTES_PER_FRAME;
				int frameCount = ( Region.Size + BYTES_PER_FRAME - 1 ) / BYTES_PER_FRAME;
				if( index == 0 )
					mNextFrame = 0;

				if( index >= frameCount || data.Length - 1 != Math.Min( BYTES_PER_FRAME, Region.Size - offset ) )
				{
					// The region sent does not match its definition.
					error = !ConfigurationError;
					ConfigurationError = true;
					mNextFrame = 0;
				}
				else if( index != mNextFrame )
				{
					// A frame was lost: wait for the first frame of the next update.
					mNextFrame = 0;
				}
				else
				{
					Buffer.BlockCopy( data, 1, mBuffer, offset, data.Length - 1 );
					if( ++mNextFrame == frameCount )
					{
						Buffer.BlockCopy( mBuffer, 0, mData, 0, mData.Length );
						mNextFrame = 0;
						ConfigurationError = false;
						TimeoutError = false;
						complete = true;
						mTimer.Change( Timeout, System.Threading.Timeout.Infinite );
					}
				}
			}

			if( error )
				RegionErrorOccurred?.Invoke( this, EventArgs.Empty );
			if( complete )
				RegionCompleteUpdateOccurred?.Invoke( this, EventArgs.Empty );
		}

		private void OnTimeout( object state )
		{
			lock( mSync )
			{
				if( !mIsRunning || !IsEnabled )
					return;
				TimeoutError = true;
				mNextFrame = 0;
			}
			RegionErrorOccurred?.Invoke( this, EventArgs.Empty );
		}
	}
}
