// Stands in for Kvaser CANlib (canlibCLSNET), the CAN interface driver. There is no hardware here: the driver
// offers two virtual channels on one virtual bus, so a frame written on one channel is read on the other (and,
// with local transmit echo on, by the other handles of its own channel). Bus parameters are kept per channel;
// a frame between channels at different bit rates arrives as an error frame on both sides.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace canlibCLSNET
{
    public static class Canlib
    {
        public enum canStatus
        {
            canOK = 0,
            canERR_PARAM = -1,
            canERR_NOMSG = -2,
            canERR_NOTFOUND = -3,
            canERR_INVHANDLE = -4,
            canERR_NOACCESS = -5,
            canERR_TXBUFOFL = -6
        }

        // Bit rates, in kbit/s.
        public const int canBITRATE_125K = 125;
        public const int canBITRATE_250K = 250;
        public const int canBITRATE_500K = 500;
        public const int canBITRATE_1M = 1000;

        public const int canOPEN_ACCEPT_VIRTUAL = 0x01;
        public const int canOPEN_REQUIRE_EXTENDED = 0x02;
        public const int canOPEN_OVERRIDE_EXCLUSIVE = 0x04;
        public const int canOPEN_NO_INIT_ACCESS = 0x08;

        public const int canIOCTL_SET_LOCAL_TXECHO = 1;
        public const int canIOCTL_CLEAR_ERROR_COUNTERS = 2;
        public const int canIOCTL_GET_EVENTHANDLE = 3;

        public const int canCHANNELDATA_CARD_SERIAL_NO = 1;
        public const int canCHANNELDATA_CHAN_NO_ON_CARD = 2;
        public const int canCHANNELDATA_DEVDESCR_ASCII = 3;

        public const int canMSG_STD = 0x02;
        public const int canMSG_EXT = 0x04;
        public const int canMSG_ERROR_FRAME = 0x20;

        private const int ChannelCount = 2;
        private const int QueueSize = 1024;

        private class Frame
        {
            public int Id;
            public byte[] Data;
            public int Flags;
            public long Time;
        }

        private class BusParams
        {
            public long BitRate = canBITRATE_500K;
            public int Prop = 1;
            public int Sjw = 1;
            public int Tseg1 = 5;
            public int Tseg2 = 2;
            public int Freq;
        }

        private class Handle
        {
            public int Channel;
            public bool InitAccess;
            public bool OnBus;
            public bool TxEcho = true;
            public readonly Queue<Frame> Received = new Queue<Frame>();
            public readonly Queue<Frame> Transmit = new Queue<Frame>();
            public readonly AutoResetEvent FrameArrived = new AutoResetEvent(false);
        }

        private static readonly object Lock = new object();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly BusParams[] Channels = Enumerable.Range(0, ChannelCount).Select(c => new BusParams()).ToArray();
        private static readonly Dictionary<int, Handle> Handles = new Dictionary<int, Handle>();
        private static int _nextHandle;

        public static void canInitializeLibrary()
        {
        }

        public static canStatus canGetNumberOfChannels(out int channelCount)
        {
            channelCount = ChannelCount;
            return canStatus.canOK;
        }

        public static canStatus canGetChannelData(int channel, int item, out object value)
        {
            value = null;
            if (channel < 0 || channel >= ChannelCount)
            {
                return canStatus.canERR_NOTFOUND;
            }
            switch (item)
            {
                case canCHANNELDATA_CARD_SERIAL_NO:
                    value = 0L; // a virtual card has no serial number
                    return canStatus.canOK;
                case canCHANNELDATA_CHAN_NO_ON_CARD:
                    value = (uint)channel;
                    return canStatus.canOK;
                case canCHANNELDATA_DEVDESCR_ASCII:
                    value = "Virtual CAN interface";
                    return canStatus.canOK;
            }
            return canStatus.canERR_PARAM;
        }

        /// <summary>A handle (0 or more) to the channel, or a negative canStatus.</summary>
        public static int canOpenChannel(int channel, int flags)
        {
            if (channel < 0 || channel >= ChannelCount || (flags & canOPEN_ACCEPT_VIRTUAL) == 0)
            {
                return (int)canStatus.canERR_NOTFOUND;
            }
            lock (Lock)
            {
                Handles[_nextHandle] = new Handle { Channel = channel, InitAccess = (flags & canOPEN_NO_INIT_ACCESS) == 0 };
                return _nextHandle++;
            }
        }

        public static canStatus canClose(int handle)
        {
            lock (Lock)
            {
                if (!Handles.TryGetValue(handle, out Handle h))
                {
                    return canStatus.canERR_INVHANDLE;
                }
                Handles.Remove(handle);
                h.FrameArrived.Close();
                return canStatus.canOK;
            }
        }

        public static canStatus canBusOn(int handle)
        {
            return WithHandle(handle, h =>
            {
                h.OnBus = true;
                while (h.Transmit.Count > 0)
                {
                    Send(h, h.Transmit.Dequeue());
                }
            });
        }

        public static canStatus canBusOff(int handle)
        {
            return WithHandle(handle, h => h.OnBus = false);
        }

        public static canStatus canFlushReceiveQueue(int handle)
        {
            return WithHandle(handle, h => h.Received.Clear());
        }

        public static canStatus canFlushTransmitQueue(int handle)
        {
            return WithHandle(handle, h => h.Transmit.Clear());
        }

        public static canStatus canIoCtl(int handle, int function, int value)
        {
            if (function != canIOCTL_SET_LOCAL_TXECHO && function != canIOCTL_CLEAR_ERROR_COUNTERS)
            {
                return canStatus.canERR_PARAM;
            }
            // No error counters are kept, so clearing them has nothing to do.
            return WithHandle(handle, h => h.TxEcho = function == canIOCTL_SET_LOCAL_TXECHO ? value != 0 : h.TxEcho);
        }

        /// <summary>canIOCTL_GET_EVENTHANDLE gives the native handle of an event set when a frame arrives on the handle.</summary>
        public static canStatus canIoCtl(int handle, int function, ref object buffer)
        {
            if (function != canIOCTL_GET_EVENTHANDLE)
            {
                return canStatus.canERR_PARAM;
            }
            object eventHandle = null;
            canStatus status = WithHandle(handle, h => eventHandle = h.FrameArrived.SafeWaitHandle.DangerousGetHandle());
            buffer = eventHandle;
            return status;
        }

        public static canStatus canGetBusParams(int handle, out long bitRate, out int prop, out int sjw, out int tseg1, out int tseg2, out int freq)
        {
            BusParams p = null;
            canStatus status = WithHandle(handle, h => p = Channels[h.Channel]);
            p = p ?? new BusParams();
            bitRate = p.BitRate;
            prop = p.Prop;
            sjw = p.Sjw;
            tseg1 = p.Tseg1;
            tseg2 = p.Tseg2;
            freq = p.Freq;
            return status;
        }

        public static canStatus canSetBusParams(int handle, long bitRate, int prop, int sjw, int tseg1, int tseg2, int freq)
        {
            if (bitRate != canBITRATE_125K && bitRate != canBITRATE_250K && bitRate != canBITRATE_500K && bitRate != canBITRATE_1M)
            {
                return canStatus.canERR_PARAM;
            }
            canStatus status = canStatus.canOK;
            canStatus found = WithHandle(handle, h =>
            {
                if (!h.InitAccess)
                {
                    status = canStatus.canERR_NOACCESS;
                    return;
                }
                Channels[h.Channel] = new BusParams { BitRate = bitRate, Prop = prop, Sjw = sjw, Tseg1 = tseg1, Tseg2 = tseg2, Freq = freq };
            });
            return found != canStatus.canOK ? found : status;
        }

        public static canStatus canWrite(int handle, int id, byte[] data, int dlc, int flags)
        {
            if (dlc < 0 || dlc > 8 || data.Length < dlc)
            {
                return canStatus.canERR_PARAM;
            }
            var frame = new Frame { Id = id, Data = data.Take(dlc).ToArray(), Flags = flags & (canMSG_STD | canMSG_EXT) };
            canStatus status = canStatus.canOK;
            canStatus found = WithHandle(handle, h =>
            {
                if (h.OnBus)
                {
                    Send(h, frame);
                }
                else if (h.Transmit.Count < QueueSize)
                {
                    h.Transmit.Enqueue(frame);
                }
                else
                {
                    status = canStatus.canERR_TXBUFOFL;
                }
            });
            return found != canStatus.canOK ? found : status;
        }

        public static canStatus canRead(int handle, out int id, byte[] data, out int dlc, out int flags, out long time)
        {
            Frame frame = null;
            canStatus status = WithHandle(handle, h => frame = h.Received.Count > 0 ? h.Received.Dequeue() : null);
            id = frame?.Id ?? 0;
            dlc = frame?.Data.Length ?? 0;
            flags = frame?.Flags ?? 0;
            time = frame?.Time ?? 0;
            if (status != canStatus.canOK || frame == null)
            {
                return status != canStatus.canOK ? status : canStatus.canERR_NOMSG;
            }
            Array.Copy(frame.Data, data, frame.Data.Length);
            return canStatus.canOK;
        }

        /// <summary>As canRead, waiting up to timeout milliseconds for a frame.</summary>
        public static canStatus canReadWait(int handle, out int id, byte[] data, out int dlc, out int flags, out long time, long timeout)
        {
            long end = Clock.ElapsedMilliseconds + timeout;
            lock (Lock)
            {
                while (true)
                {
                    canStatus status = canRead(handle, out id, data, out dlc, out flags, out time);
                    long left = end - Clock.ElapsedMilliseconds;
                    if (status != canStatus.canERR_NOMSG || left <= 0)
                    {
                        return status;
                    }
                    Monitor.Wait(Lock, (int)left);
                }
            }
        }

        public static canStatus canGetErrorText(canStatus status, out string text)
        {
            text = status.ToString();
            return canStatus.canOK;
        }

        private static canStatus WithHandle(int handle, Action<Handle> action)
        {
            lock (Lock)
            {
                if (!Handles.TryGetValue(handle, out Handle h))
                {
                    return canStatus.canERR_INVHANDLE;
                }
                action(h);
                return canStatus.canOK;
            }
        }

        /// <summary>Puts a frame on the bus; called with the lock held.</summary>
        private static void Send(Handle sender, Frame frame)
        {
            long bitRate = Channels[sender.Channel].BitRate;
            frame.Time = Clock.ElapsedMilliseconds;
            bool disturbed = false;
            foreach (Handle h in Handles.Values.Where(h => h != sender && h.OnBus))
            {
                if (h.Channel == sender.Channel)
                {
                    if (sender.TxEcho)
                    {
                        Receive(h, frame);
                    }
                }
                else if (Channels[h.Channel].BitRate == bitRate)
                {
                    Receive(h, frame);
                }
                else
                {
                    Receive(h, ErrorFrame());
                    disturbed = true;
                }
            }
            if (disturbed)
            {
                Receive(sender, ErrorFrame());
            }
            Monitor.PulseAll(Lock);
        }

        private static Frame ErrorFrame()
        {
            return new Frame { Data = new byte[0], Flags = canMSG_ERROR_FRAME, Time = Clock.ElapsedMilliseconds };
        }

        private static void Receive(Handle h, Frame frame)
        {
            // A full receive queue drops the frame, as an overrun would.
            if (h.Received.Count < QueueSize)
            {
                h.Received.Enqueue(frame);
                h.FrameArrived.Set();
            }
        }
    }
}
