// Stand-in for the enumerations of Obtanix.Datalog.Enumerations.

namespace Obtanix.Datalog.Enumerations
{
	/// <summary>
	/// Byte order of a datalog's records in the device.
	/// </summary>
	public enum DatalogEndianness
	{
		LittleEndian
	}

	/// <summary>
	/// Whether the device is logging into the datalog (element 0 of its metadata).
	/// </summary>
	public enum DatalogState
	{
		Stopped,
		Logging
	}

	/// <summary>
	/// What the device does when the datalog is full (element 1 of its metadata).
	/// </summary>
	public enum DatalogFillBehavior
	{
		StopWhenFull,
		Overwrite
	}

	/// <summary>
	/// Step of a datalog upload.
	/// </summary>
	public enum DatalogUploadState
	{
		Locking,
		Initiating,
		Uploading,
		Unlocking,
		Parsing,
		Exception
	}
}
