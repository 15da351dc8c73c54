/*
 * Reads frames for one Kvaser channel on a dedicated background thread, using its own Canlib
 * handle opened without init access. The thread waits on disposal, a CAN event handle and clear
 * requests, then drains every waiting frame into the messageReceived callback. Clear passes the
 * flush to that thread and blocks the caller until it finishes or five seconds pass. A failure to
 * open or go on bus ends the thread through unrecoverableError; errors inside the loop are only
 * traced.
 */
using System;
using System.Threading;
using canlibCLSNET;
namespace Obtanix.Can.Kvaser
{
    internal class Reader : IDisposable
    {
        private readonly Thread _readerThread;
        private readonly int _channelNum;
        private int _handle;
        private readonly EventWaitHandle _disposed = new ManualResetEvent(false);
        private Action<ReceivedFrameInfo> _messageReceived;
        private Action<Exception> _unrecoverableError;
        /// <summary>
        /// Manual reset, so it stays set until PrivateClear resets it in its finally block.
        /// </summary>
        private readonly EventWaitHandle _clearRequested = new ManualResetEvent(false);
        /// <summary>
        /// Auto reset, so each finished clear releases one waiting Clear call.
        /// </summary>
        private readonly EventWaitHandle _clearFinished = new AutoResetEvent(false);
        /// <summary>
        /// Written by the reader thread and read by the Clear caller after _clearFinished; null
        /// means the last clear succeeded.
        /// </summary>
        private volatile Exception _clearError;

        public Reader(int channelNum,
                     Action<ReceivedFrameInfo> messageReceived,
                     Action<Exception> unrecoverableError)
        {
            _channelNum = channelNum;
            _messageReceived = messageReceived;
            _unrecoverableError = unrecoverableError;
            _readerThread = new Thread(Run);
            _readerThread.Name = GetType().FullName;
            _readerThread.Priority = ThreadPriority.AboveNormal;
            _readerThread.IsBackground = true;
            _readerThread.Start();
        }

        public void Dispose()
        {
            // Only signals the thread; the thread sees _disposed, leaves the loop and closes its
            // handle itself.
            _messageReceived = null;
            _disposed.Set();
        }

        private void Run()
        {
            _handle = Canlib.canOpenChannel(_channelNum, Canlib.canOPEN_REQUIRE_EXTENDED | Canlib.canOPEN_ACCEPT_VIRTUAL | Canlib.canOPEN_OVERRIDE_EXCLUSIVE | Canlib.canOPEN_NO_INIT_ACCESS);
            if (_handle < 0)
            {
                _unrecoverableError(new Exception("Kvaser Canlib.canOpenChannel failed."));
                return;
            }
            try
            {
                if (Canlib.canBusOn(_handle) != Canlib.canStatus.canOK)
                {
                    throw new Exception("Kvaser Canlib.canBusOn failed.");
                }

                // The CAN event handle is built from this reader's own handle, not the owning
                // channel's.
                WaitHandle[] waitHandles = new WaitHandle[] { _disposed, new CanEvent(_handle), _clearRequested };

                while (true)
                {
                    try
                    {
                        // Whichever handle fires, all three steps run in order: disposal ends the
                        // loop, a pending clear runs, and then queued frames are read.
                        WaitHandle.WaitAny(waitHandles);
                        if (IsDisposed) break;
                        ClearIfRequested();
                        ReadMessages();
                    }
                    catch (Exception exception)
                    {
                        // Errors here, including a failed clear rethrown by PrivateClear, are
                        // traced and the loop keeps running.
                        System.Diagnostics.Trace.WriteLine(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                _unrecoverableError(exception);
            }
            finally
            {
                Canlib.canClose(_handle);
            }
        }

        private Boolean IsDisposed
        {
            get
            {
                return _disposed.WaitOne(0);
            }
        }

        public void Clear()
        {
            _clearRequested.Set();
            // Throws if five seconds pass without _clearFinished, for example when the reader
            // thread has already exited.
            if (!_clearFinished.WaitOne(TimeSpan.FromSeconds(5)))
            {
                throw new Exception(".Clear() isn't responding");
            }
            var clearError = _clearError;
            if (clearError != null)
            {
                throw new Exception(".Clear() failed.", clearError);
            }
        }

        void ClearIfRequested()
        {
            if (_clearRequested.WaitOne(0))
            {
                PrivateClear();
            }
        }

        /// <summary>
        /// Any exception is stored in _clearError before the rethrow, and the finally block always
        /// resets the request and releases the waiting Clear.
        /// </summary>
        private void PrivateClear()
        {
            _clearError = null;
            try
            {
                if (Canlib.canBusOff(_handle) != Canlib.canStatus.canOK)
                {
                    throw new Exception("Kvaser Canlib.canBusOff failed; can't go off bus.");
                }

                Canlib.canFlushTransmitQueue(_handle);
                Canlib.canFlushReceiveQueue(_handle);

                if (Canlib.canBusOn(_handle) != Canlib.canStatus.canOK)
                {
                    throw new Exception("Kvaser Canlib.canBusOn failed; can't go on bus.");
                }
            }
            catch (Exception exception)
            {
                _clearError = exception;
                throw;
            }
            finally
            {
                _clearRequested.Reset();
                _clearFinished.Set();
            }
        }

        private void ReadMessages()
        {
            int id;
            int dlc;
            long timeStamp;
            int flags;
            Canlib.canStatus status;
            while (true)
            {
                // A new buffer for each frame, because the array is handed to the callback.
                var data = new byte[8];
                status = Canlib.canRead(_handle, out id, data, out dlc, out flags, out timeStamp);
                if (status == Canlib.canStatus.canERR_NOMSG)
                {
                    return;
                }
                var flagStatus = new MessageFlags(flags);
                int value = id;
                if (status != Canlib.canStatus.canOK)
                {
                    break;
                }
                // Trims the buffer to the reported length, capped at 8: a dlc of 3 gives 3 bytes,
                // and any larger dlc keeps all 8.
                Array.Resize(ref data, Math.Min(dlc, data.Length));
                // Frames with error flags are read and dropped. The timestamp is the local clock
                // at delivery, not Canlib's timeStamp.
                if (!flagStatus.HasErrors)
                {
                    _messageReceived(new ReceivedFrameInfo(new CanIdentifier(flagStatus.IsExtendedFormat, (UInt32) value), data, DateTime.Now));
                }
            }
            // Reached only after a status other than canOK or canERR_NOMSG; the error text is
            // traced and this read pass ends.
            String errorMessage = String.Empty;
            Canlib.canGetErrorText(status, out errorMessage);
            System.Diagnostics.Trace.WriteLine("Kvaser canRead failed: " + errorMessage);
        }
    }
}
