using System;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using canlibCLSNET;

namespace Obtanix.Can.Kvaser
{
    /// <summary>
    /// Signalled when a frame arrives on a Canlib handle; the event itself belongs to Canlib and
    /// is released when the handle is closed.
    /// </summary>
    internal class CanEvent : WaitHandle
    {
        public CanEvent(Int32 handle)
        {
            object eventHandle = null;
            if (Canlib.canIoCtl(handle, Canlib.canIOCTL_GET_EVENTHANDLE, ref eventHandle) != Canlib.canStatus.canOK)
            {
                throw new Exception("Kvaser Canlib.canIoCtl could not get the receive event.");
            }
            SafeWaitHandle = new SafeWaitHandle((IntPtr)eventHandle, false);
        }
    }
}
