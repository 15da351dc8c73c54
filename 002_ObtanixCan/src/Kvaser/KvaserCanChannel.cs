/*
 * Drives one Kvaser channel through Canlib. The constructor opens a handle, sets the bus
 * parameters, builds the identifier and lets the protocol factory configure filters. It then
 * starts a Reader, which opens its own handle on the same channel number and delivers frames
 * through OnMessageReceived. Sends go out on this class's handle. In auto-detection mode the rate
 * is unknown at first, so each Send looks for a valid incoming frame and, if none arrives, moves
 * to the next rate in a rotating queue. Canlib failures surface through UnrecoverableError, and
 * reader-thread errors are posted to the owner's thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Obtanix.Utilities;
using canlibCLSNET;
using Timer = System.Threading.Timer;

namespace Obtanix.Can.Kvaser
{
    internal class KvaserCanChannel : CanChannel
    {
        /// <summary>
        ///   Kvaser channel handle.
        /// </summary>
        private readonly Int32 _handle;
        /// <summary>
        ///   Async message reader.
        /// </summary>
        private readonly Reader _reader;
        /// <summary>
        /// Current Canlib bit-rate constant; GetBaudRateFromQueue also writes it whenever
        /// auto-detection picks a rate.
        /// </summary>
        private Int32 _baudRate;
        private readonly UInt32 _chNumOnCard;
        /// <summary>
        /// Not readonly: DetectBusSpeed replaces the AutoBaud identifier with one that names the
        /// rate once a frame confirms it.
        /// </summary>
        private String _uniqueID;
        private readonly Int32 _channel;
        /// <summary>
        /// Candidate rates for auto-detection; each pick moves the front entry to the back, so
        /// after the last rate the rotation wraps to the first.
        /// </summary>
        private Queue<Int32> _baudRates = new Queue<Int32>(new List<int>() { Canlib.canBITRATE_125K,Canlib.canBITRATE_250K,Canlib.canBITRATE_500K,Canlib.canBITRATE_1M});
        /// <summary>
        /// True once a fixed rate was given or a valid frame was seen; while it is false, every
        /// Send runs DetectBusSpeed.
        /// </summary>
        private Boolean _baudRateDetected;

        public KvaserCanChannel(ICanApplicationProtocolFactory applicationProtocolFactory, Int32 channelNumber, BaudRateMode baudRate, ISynchronizeInvoke synchronizingObject)
            : base(synchronizingObject, applicationProtocolFactory)
        {
            _channel = channelNumber;
            // The handle must exist before SetBaudRate, which reads and writes bus parameters on
            // it.
            _handle = ChannelHandle(_channel);
            _chNumOnCard = ChannelNumberOnCard(_channel);
            _baudRate = SetBaudRate(baudRate);
            // In auto-detection mode the identifier says AutoBaud; otherwise it shows _baudRate
            // multiplied by 1000.
            _uniqueID = GetUniqueId(_channel, _baudRate * 1000, baudRate);
            applicationProtocolFactory.ConfigureMessageFilter(this);
            // Local transmit echo is turned off and the error counters are reset before the reader
            // starts and the channel goes on bus.
            Canlib.canIoCtl(_handle, Canlib.canIOCTL_SET_LOCAL_TXECHO, 0); 
            Canlib.canIoCtl(_handle, Canlib.canIOCTL_CLEAR_ERROR_COUNTERS, 0);  
            _reader = new Reader(_channel, OnMessageReceived, ReaderUnrecoverableError);
            GoOnBus();
        }

        /// <summary>
        /// Throws on a negative handle, so a failed open aborts the constructor before anything
        /// else uses the handle.
        /// </summary>
        private static int ChannelHandle(Int32 channelNumber)
        {
            var channelHandle = Canlib.canOpenChannel(channelNumber, Canlib.canOPEN_ACCEPT_VIRTUAL | Canlib.canOPEN_REQUIRE_EXTENDED | Canlib.canOPEN_OVERRIDE_EXCLUSIVE);
            if (channelHandle < 0)
            {
                throw new Exception("Kvaser Canlib.canOpenChannel failed.");
            }
            return channelHandle;
        }

        /// <summary>
        /// The auto-detection identifier omits the rate because none is known yet; DetectBusSpeed
        /// later rebuilds it through GetUniqueID.
        /// </summary>
        private String GetUniqueId(int channelNumber, int baudInKbps, BaudRateMode baudRateMode)
        {
            if (baudRateMode == BaudRateMode.AutoDetection)
            {
                String serialText = GetSerialNumberText(channelNumber);
                return String.Format("Ch {0} : Baud {1} :{2} - Kvaser", channelNumber, "AutoBaud", serialText);
            }
            return GetUniqueID(channelNumber, baudInKbps);
        }

        private string GetUniqueID(Int32 channelNumber, Int32 baudInKbps)
        {
            String serialText = GetSerialNumberText(channelNumber);
            return String.Format("Ch {0} : Baud {1} :{2} - Kvaser", channelNumber, baudInKbps, serialText);
        }

        private String GetSerialNumberText(int channelNumber)
        {
            Int64 serial = SerialNumber(channelNumber);
            // A serial of 0 gives no serial text: channel 0 in auto mode reads "Ch 0 : Baud
            // AutoBaud : - Kvaser", while serial 1234 gives "Ch 0 : Baud AutoBaud : Serial 1234 -
            // Kvaser".
            return serial == 0 ? String.Empty : String.Format(" Serial {0}", serial);
        }

        private Int64 SerialNumber(int channelNumber)
        {
            object value;
            Canlib.canGetChannelData(channelNumber, Canlib.canCHANNELDATA_CARD_SERIAL_NO, out value);
            return (Int64)value;
        }

        private static UInt32 ChannelNumberOnCard(int channelNumber)
        {
            object value;
            Canlib.canGetChannelData(channelNumber, Canlib.canCHANNELDATA_CHAN_NO_ON_CARD, out value);
            return ((UInt32)value);
        }

        protected override void Dispose(Boolean disposing)
        {
            // The IsDisposed check means repeated Dispose calls close the handle and the reader
            // only once; the base call then sets IsDisposed.
            if (IsDisposed == false && disposing)
            {
                Canlib.canClose(_handle);
                _reader.Dispose();
            }
            base.Dispose(disposing);
        }

        public override String Identifier
        {
            get { return _uniqueID; }
        }

       
        private Int32 SetBaudRate(BaudRateMode baudRate)
        {
            int freq = 0;
            Int32 prop;
            Int32 sjw;
            Int32 tseg1;
            Int32 tseg2;
            Int64 bitRate;
            // The prop, sjw and segment values read here are written back unchanged, so only the
            // bit rate is replaced. A fixed mode also marks the rate as detected.
            if (Canlib.canGetBusParams(_handle, out bitRate, out prop, out sjw, out tseg1, out tseg2, out freq) != Canlib.canStatus.canOK)
            {
                throw new Exception("Kvaser Canlib.canGetBusParams failed");
            }
            if (baudRate == BaudRateMode.AutoDetection)
            {
                bitRate = GetBaudRateFromQueue();
            }
            else
            {
                bitRate = KvaserBaudRateFrom(baudRate);
                _baudRateDetected = true;
            }
            if (Canlib.canSetBusParams(_handle, (Int32)bitRate, prop, sjw, tseg1, tseg2, 0) != Canlib.canStatus.canOK)
            {
                throw new Exception("Kvaser Canlib.canSetBusParams failed");
            }
            return (Int32)bitRate;
        }

        private Int32 GetBaudRateFromQueue()
        {
            // Example: the queue 125K,250K,500K,1M yields 125K and becomes 250K,500K,1M,125K; the
            // next pick yields 250K.
            int baudRate = _baudRates.Dequeue();
            _baudRate = baudRate;
            _baudRates.Enqueue(baudRate);
            return baudRate;
        }

        /// <summary>
        /// If ValidateBusSpeed saw a valid frame, the identifier is rebuilt with the rate.
        /// Otherwise the channel goes off bus, both queues are flushed, the next queued rate is set
        /// and the channel goes back on bus.
        /// </summary>
        private void DetectBusSpeed()
        {
            ValidateBusSpeed();
            if (_baudRateDetected)
            {
                _uniqueID = GetUniqueID(_channel, _baudRate * 1000);
            }
            else
            {
                // The bus-off and flush statuses are overwritten unchecked; only the final
                // canBusOn result is reported.
                Canlib.canStatus status = Canlib.canBusOff(_handle);
                status = Canlib.canFlushReceiveQueue(_handle);
                status = Canlib.canFlushTransmitQueue(_handle);
                SetBaudRate(BaudRateMode.AutoDetection);
                status = Canlib.canBusOn(_handle);
                HandleUnrecoverableCanLibFailure(status, "canBusOn");
            }
        }

        private static Int32 KvaserBaudRateFrom(BaudRateMode baudRateMode)
        {
            switch (baudRateMode)
            {
                case BaudRateMode.Baud_125KBit:
                    return Canlib.canBITRATE_125K;
                case BaudRateMode.Baud_250KBit:
                    return Canlib.canBITRATE_250K;
                case BaudRateMode.Baud_500KBit:
                    return Canlib.canBITRATE_500K;
                case BaudRateMode.Baud_1000KBit:
                    return Canlib.canBITRATE_1M;
            }
            // AutoDetection has no fixed rate and would reach this throw; SetBaudRate calls this
            // method only for other modes.
            throw new ArgumentException("Invalid baud rate specified: " + baudRateMode);
        }

        public override void ReceiveFilterAllow(UInt32 idPattern, UInt32 mask, Boolean isExtended)
        {
        }

        private void GoOnBus()
        {
            CheckDisposed();
            Canlib.canStatus status = Canlib.canBusOn(_handle);
            HandleUnrecoverableCanLibFailure(status, "canBusOn");
        }

        private void GoOffBus()
        {
            CheckDisposed();
            Canlib.canStatus status = Canlib.canBusOff(_handle);
            HandleUnrecoverableCanLibFailure(status, "canBusOff");
        }
        public override void Send(CanIdentifier identifier, Byte[] data)
        {
            CheckDisposed();
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Base11Bit identifiers are sent as standard frames; every other size is sent as
            // extended.
            var flags = identifier.Size == CanIdentifierFormat.Base11Bit? Canlib.canMSG_STD : Canlib.canMSG_EXT;
            Canlib.canStatus status = Canlib.canWrite(_handle, (int)identifier.Value, data, data.Length, flags);
            // A full transmit buffer throws IOException to the caller. Any other non-OK status
            // only raises UnrecoverableError, and the method carries on.
            if (status == Canlib.canStatus.canERR_TXBUFOFL)
            {
                throw new IOException("Kvaser Canlib.canWrite transmission buffer overflow");
            }
            HandleUnrecoverableCanLibFailure(status, "canWrite");
            // Detection runs only inside Send, so in auto mode the rate changes only while the
            // application transmits.
            if (!_baudRateDetected)
            {
                DetectBusSpeed();
            }
        }

        private void ValidateBusSpeed()
        {
            int id;
            int dlc;
            long timeStamp;
            int flags;
            var data = new Byte[8];
            // Waits up to 500 ms on this channel's handle. No message, an error frame or any other
            // failing status leaves the detected flag false.
            Canlib.canStatus status = Canlib.canReadWait(_handle, out id, data, out dlc, out flags, out timeStamp, 500);
            if (status == Canlib.canStatus.canERR_NOMSG)
            {
                return;
            }
            if (status == Canlib.canStatus.canOK && (flags & Canlib.canMSG_ERROR_FRAME) == 0)
            {
                _baudRateDetected = true;
            }
        }

        public override void Clear()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(ToString());
            }
            // Goes off bus, has the reader flush on its own handle, then goes back on bus; if
            // _reader.Clear throws, GoOnBus is not reached.
            GoOffBus();
            _reader.Clear();
            GoOnBus();
        }

        private void ReaderUnrecoverableError(Exception exception)
        {
            // Runs on the reader thread, so it traces there and then posts
            // SignalUnrecoverableError to the owner's thread with BeginInvoke, without waiting for
            // it.
            System.Diagnostics.Trace.WriteLine(String.Format("{0} Failure: {1}", _reader.GetType().FullName, exception));
            if (exception.InnerException != null)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("inner exception: {0}", exception.InnerException));
            }
            SynchronizingObject.BeginInvoke(new Action<String>(SignalUnrecoverableError), new Object[] { exception.Message });
        }

        /// <summary>
        /// Runs synchronously on the calling thread. Any status other than canOK raises
        /// UnrecoverableError with the function name and status instead of throwing.
        /// </summary>
        private void HandleUnrecoverableCanLibFailure(Canlib.canStatus canStatus, String canLibFunction)
        {
            if (canStatus != Canlib.canStatus.canOK)
            {
                SignalUnrecoverableError(String.Format("Kvaser Canlib {0} failed with result {1}", canLibFunction, canStatus));
            }
        }
    }
}
