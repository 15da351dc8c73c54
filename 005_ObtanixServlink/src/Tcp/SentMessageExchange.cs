/*
 * Tracks one request sent over TCP until its reply is stored and delivered. The request is encoded
 * into a Request packet at construction, and Send writes it and starts a deadline of
 * timeoutDuration milliseconds. StoreReply records the reply stream, and DeliverReply decodes it
 * into the exchange unless the exchange was aborted.
 */
using System;
using System.Diagnostics;
using System.IO;
using Obtanix.DataAccess;
using Obtanix.Utility;

namespace Obtanix.Servlink.Tcp
{
   public sealed class SentMessageExchange
   {
      private readonly IMessageExchange _exchange;
      /// <summary>
      /// Milliseconds added to the send time to form the deadline.
      /// </summary>
      private readonly int _timeoutDuration;
      private readonly Packet _outPacket;
      private DateTime _timeoutTime;
      private DataStream _replyDataStream;

      public SentMessageExchange(IMessageExchange exchange, int timeoutDuration)
      {
         _exchange = exchange;
         _timeoutDuration = timeoutDuration;
         _outPacket = Packet.CreateMessage(ExchangeRequestAsByteArray);
      }

      /// <summary>
      /// True once the deadline has passed without a stored reply. Before Send, _timeoutTime is
      /// DateTime.MinValue, so an unsent exchange reads as timed out.
      /// </summary>
      public bool IsTimedout
      {
         get
         {
            return _replyDataStream == null && DateTime.Now.CompareTo(_timeoutTime) >= 0;
         }
      }

      public void Send(System.IO.Stream output)
      {
         try
         {
            _outPacket.WriteTo(output);
            // The deadline starts only after the write returned, so time spent writing is not
            // counted.
            _timeoutTime = DateTime.Now.AddMilliseconds(_timeoutDuration);
         }
         catch (IOException e)
         {
            // The new exception names this class and keeps the original as its inner exception.
            throw new IOException(GetType() + ".send( ) failure", e);
         }
      }

      public void StoreReply(DataStream replyDataStream)
      {
         _replyDataStream = replyDataStream;
      }

      /// <summary>
      /// StoreReply must have been called first; leftover bytes after decoding are traced, not
      /// rejected.
      /// </summary>
      public void DeliverReply()
      {
         if (_exchange.Aborted)
         {
            return;
         }
         _exchange.ReadReplyFrom(_replyDataStream);
         if (_replyDataStream.Length > _replyDataStream.Position)
         {
            Trace.WriteLine("Reply was longer than expected");
         }
      }

      public override string ToString()
      {
         return _exchange.ToString();
      }

      /// <summary>
      /// Encodes the request anew on each read; the constructor reads it once.
      /// </summary>
      private byte[] ExchangeRequestAsByteArray
      {
         get
         {
            var memoryDataStream = new MemoryDataStream(false, true);
            _exchange.WriteRequestTo(memoryDataStream);
            return memoryDataStream.EncodedData;
         }
      }
   }
}
