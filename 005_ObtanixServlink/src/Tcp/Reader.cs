/*
 * Parses incoming TCP frames on a background thread with a byte-driven state machine. Run reads
 * one byte at a time and passes it to _currentState, which moves through the type, length high,
 * length low and payload states. A complete frame goes to the listener as AcceptConnect or
 * AcceptMessage according to its type byte, and an unknown type byte raises AcceptTransportError.
 * Dispose only detaches the listener and tells the loop to stop at its next byte.
 */
using System;
using Obtanix.Utility;

namespace Obtanix.Servlink.Tcp
{
   /// <summary>
   /// @startuml SerialReader.png
   /// [*] -> Start
   /// Start --> Start : invalid channelId
   /// Start --> DataSizeHigh : channelId
   /// DataSizeHigh --> DataSizeLow
   /// DataSizeLow --> ServiceData
   /// ServiceData --> ServiceData
   /// ServiceData --> Start
   /// 
   /// ServiceData: Accept Connect or Request
   /// @enduml
   /// </summary>
   public sealed class Reader
   {
      /// <summary>
      /// These callbacks run on the reader thread, not on any synchronizing object.
      /// </summary>
      public interface IListener
      {
         void AcceptConnect(DataStream serviceData);
         void AcceptMessage(DataStream serviceData);
         void AcceptTransportError();
      }

      /// <summary>
      /// Header size of a reply frame: one type byte plus two length bytes.
      /// </summary>
      public const int MinimumReplyPacketSize = 3;
      /// <summary>
      /// State methods are stored as delegates once, so switching state is just a field assignment.
      /// </summary>
      private readonly StateDelegate _startState;
      private readonly StateDelegate _dataSizeHighState;
      private readonly StateDelegate _dataSizeLowState;
      private readonly StateDelegate _serviceDataState;
      private StateDelegate _currentState;
      private IListener _listener;

      private delegate void StateDelegate(int inValue);

      /// <summary>
      /// A null stream leaves the reader idle: no thread is started and no state ever runs.
      /// </summary>
      public Reader(System.IO.Stream input, IListener listener)
      {
         _listener = listener;
         _input = input;
         if (_input != null)
         {
            _input.ReadTimeout = Int32.MaxValue;
         }
         _startState = StartState;
         _dataSizeHighState = DataSizeHighState;
         _dataSizeLowState = DataSizeLowState;
         _serviceDataState = ServiceDataState;
         _currentState = _startState;
         if (_input != null)
         {
            _input.Flush();
            _readerThread = new System.Threading.Thread(Run);
            _readerThread.Name = GetType().FullName + "_readerThread";
            // A background thread never keeps the process alive.
            _readerThread.IsBackground = true;
            _readerThread.Start();
         }
      }

      /// <summary>
      /// The loop checks _readerThread only between bytes, so a thread blocked in ReadByte waits
      /// until a byte, end of stream or an error arrives; callbacks after Dispose are dropped
      /// because the listener is null.
      /// </summary>
      public void Dispose()
      {
         _readerThread = null;
         _listener = null;
      }

      volatile System.Threading.Thread _readerThread;
      private readonly System.IO.Stream _input;
      private int _datasize;
      private Packet.TypeId _channelId;
      private MemoryDataStream _serviceDataStream = new MemoryDataStream(false, true);

      /// <summary>
      /// Runs until end of stream, Dispose or an exception; a read timeout reported as an
      /// IOException wrapping a SocketException with TimedOut is swallowed and reading continues.
      /// </summary>
      private void Run()
      {
         try
         {
            while (_readerThread != null)
            {
               try
               {
                  int inByte = _input.ReadByte();
                  if (inByte == -1)
                  {
                     return;
                  }
                  _currentState(inByte);
               }
               catch(System.IO.IOException e)
               {
                  //As of .NET 4.5, there's a little tidbit about the ReceiveTimeout property, found here:
                  //https://social.msdn.microsoft.com/Forums/en-US/1ca2753c-39bd-47e6-8a9e-2ec60de7c29d/networkstreamreadtimeout-isnt-throwing-ioexception?forum=csharpgeneral
                  var exception = e.InnerException as System.Net.Sockets.SocketException;
                  if (exception == null || exception.SocketErrorCode != System.Net.Sockets.SocketError.TimedOut)
                  {
                     throw;
                  }
               }
            }
         }
         catch(System.Threading.ThreadInterruptedException)
         {
            // this exception is a symptom of connection error.
            // the connection timeout will notify the client about the fact
         }
         catch (System.IO.IOException)
         {
            // this exception is a symptom of connection error.
            // the connection timeout will notify the client about the fact
         }
         catch(Exception e)
         {
            // Any other exception ends the thread after being traced; the listener is not told.
            System.Diagnostics.Trace.WriteLine(e, "TCP");
            if (e.InnerException != null)
            {
               System.Diagnostics.Trace.WriteLine(e.InnerException, "TCP");
            }
         }
      }

      /// <summary>
      /// An undefined type byte is reported and skipped; the state stays Start, so the next byte is
      /// tried as a type.
      /// </summary>
      private void StartState(int inValue)
      {
         if (!Enum.IsDefined(typeof(Packet.TypeId), inValue))
         {
            System.Diagnostics.Trace.WriteLine(this, "Unexpected channelId or channel error: " + inValue);
            IndicateTransportError();
            return;
         }
         _channelId = (Packet.TypeId)inValue;
         // A fresh stream per frame lets a listener keep the previous frame's stream without it
         // being overwritten.
         _serviceDataStream = new MemoryDataStream(false, true);
         _currentState = _dataSizeHighState;
      }

      private void DataSizeHighState(int inValue)
      {
         _datasize = inValue;
         _currentState = _dataSizeLowState;
      }

      private void DataSizeLowState(int inValue)
      {
         // The length is big-endian: high byte 0x01 then low byte 0x2C gives 300.
         _datasize <<= 8;
         _datasize |= inValue;
         _currentState = _serviceDataState;
         // A zero-length frame is complete without any payload bytes.
         if (_datasize == 0)
         {
            _currentState = _startState;
            IndicateParseResult();
         }
      }

      private void ServiceDataState(int inValue)
      {
         // A zero-length packet is delivered from the size state and never reaches this state.
         if (_serviceDataStream.Length < _datasize)
         {
            _serviceDataStream.WriteUInt8((byte)inValue);
         }
         // Once the payload reaches the announced length, the frame is delivered and parsing
         // returns to Start.
         if (_serviceDataStream.Length == _datasize)
         {
            _currentState = _startState;
            IndicateParseResult();
         }
      }

      /// <summary>
      /// Rewinds the payload so the listener reads from its first byte; nothing is delivered after
      /// Dispose.
      /// </summary>
      private void IndicateParseResult()
      {
         if (_listener == null)
         {
            return;
         }

         _serviceDataStream.Position = 0;
         switch (_channelId)
         {
            case Packet.TypeId.Connect:
               _listener.AcceptConnect(_serviceDataStream);
               break;
            case Packet.TypeId.Request:
               _listener.AcceptMessage(_serviceDataStream);
               break;
         }
      }

      private void IndicateTransportError()
      {
         if (_listener != null)
         {
            _listener.AcceptTransportError();
         }
      }
   }
}
