/*
 * Adapts a SharedSerialClient to the IConnection interface. Each Send encodes an exchange's
 * request and hands it to the shared client under a fresh 16-bit id. The exchange waits in
 * _sentExchanges until the client's MessagesExchanged event returns a reply for that id, and the
 * reply is then decoded back into the exchange. The constructor subscribes to four client events
 * and Dispose unsubscribes them, so a disposed connection stops reacting to replies, reconnects
 * and diagnostics. A send or abort failure, or a client reconnect, first disposes the connection
 * and then raises CommunicationFailed or ReconnectionStarted, while diagnostic events feed four
 * error counters that are reported on demand and traced on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Utility;

namespace Obtanix.Servlink.Serial
{
   internal sealed class Connection : IConnection
   {
      #region IConnection Members

      public event Action CommunicationFailed;

      public event Action ReconnectionStarted;

      #endregion

      /// <summary>
      /// Retry count passed to the shared client when AllowSlowReplies is set; RetryLimit is passed
      /// otherwise.
      /// </summary>
      private const byte UnlimitedRetries = 255;
      private const byte RetryLimit = 1;

      /// <summary>
      /// Starts at one second; the constructor adds 500 ms per allowed concurrent exchange before
      /// it is ever used.
      /// </summary>
      private readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(1.0);
      /// <summary>
      /// Three times the final default timeout, used for exchanges whose IsLarge is true.
      /// </summary>
      private readonly TimeSpan _largeExchangeTimeout;

      /// <summary>
      /// Exchanges sent but not yet answered or aborted, keyed by the id given to the shared
      /// client; replies are matched back to their exchange only through this map.
      /// </summary>
      private readonly Dictionary<System.UInt16, IMessageExchange> _sentExchanges =
         new Dictionary<System.UInt16, IMessageExchange>();

      private ISynchronizeInvoke _synchronizingObject;
      private readonly int _requestByteCountLimit;
      private readonly int _replyByteCountLimit;

      private bool _isDisposed;
      private bool _retryForever;
      private int _deviceInitiatedResendCounter;
      private int _resendCounter;
      private int _corruptCounter;
      private int _framingErrorCounter;
      private readonly SharedSerialClient _sharedSerialClient;
      /// <summary>
      /// Next id to hand out; ushort arithmetic wraps from 65535 to 0, and IncrementExchangeId
      /// skips ids still pending.
      /// </summary>
      private ushort _exchangeId;


      public Connection(SharedSerialClient sharedSerialClient, byte maxExchangeCount, ushort maxDeviceInByteCount, ushort maxDeviceOutByteCount,
         ISynchronizeInvoke synchronizingObject, bool isOwner)
      {
         _synchronizingObject = synchronizingObject;
         _sharedSerialClient = sharedSerialClient;
         // These four subscriptions are undone in Dispose; both places must list the same handlers
         // or a disposed connection keeps receiving events.
         _sharedSerialClient.MessagesExchanged += ExchangeMessagesCompleted;
         _sharedSerialClient.Reconnecting += Reconnecting;
         _sharedSerialClient.DiagnosticEvent += DiagnosticEvent;
         _sharedSerialClient.OwnershipAcquired += OwnershipAcquired;
         IsOwner = isOwner;

         // Splits the device's input capacity across the concurrent exchanges, then converts
         // packet bytes to data bytes. Example: 200 in-bytes and 2 exchanges give 100, then (100 -
         // 2) / 2 - 4 = 45. maxExchangeCount must be nonzero because it is a divisor.
         _requestByteCountLimit = MinimumDataBytesInPacket(maxDeviceInByteCount / maxExchangeCount);
         // A zero out-byte count makes the reply limit fall back to the request limit.
         _replyByteCountLimit = maxDeviceOutByteCount > 0 ? MinimumDataBytesInPacket(maxDeviceOutByteCount) : _requestByteCountLimit;
         // Example: maxExchangeCount 2 gives 1 s + 1000 ms = 2 s as the default timeout.
         _defaultTimeout += TimeSpan.FromMilliseconds(maxExchangeCount * 500);
         // Computed after the adjustment above, so with 2 exchanges large exchanges get 6 s.
         _largeExchangeTimeout = TimeSpan.FromSeconds(3.0 * _defaultTimeout.TotalSeconds);
      }

      /// <summary>
      /// Repeated calls return at once. Clearing the events here is why the failure paths copy
      /// their handler before calling Dispose.
      /// </summary>
      public void Dispose()
      {
         if (_isDisposed)
         {
            return;
         }
         _sentExchanges.Clear();
         _isDisposed = true;
         CommunicationFailed = null;
         ReconnectionStarted = null;
         _synchronizingObject = null;
         _sharedSerialClient.MessagesExchanged -= ExchangeMessagesCompleted;
         _sharedSerialClient.Reconnecting -= Reconnecting;
         _sharedSerialClient.DiagnosticEvent -= DiagnosticEvent;
         _sharedSerialClient.OwnershipAcquired -= OwnershipAcquired;
         // Counters are traced only when at least one error was seen.
         if (_resendCounter > 0 || _deviceInitiatedResendCounter > 0 || _corruptCounter > 0 || _framingErrorCounter > 0)
         {
            Trace.WriteLine(DateTime.Now.TimeOfDay + " Communication Errors");
            Trace.WriteLine("    Retries " + _resendCounter);
            Trace.WriteLine("    Device Initated Retries " + _deviceInitiatedResendCounter);
            Trace.WriteLine("    Corrupt Packets " + _corruptCounter);
            Trace.WriteLine("    Framing Errors " + _framingErrorCounter);
         }
      }

      public int RequestByteCountLimit
      {
         get { return _requestByteCountLimit; }
      }

      public int ReplyByteCountLimit
      {
         get { return _replyByteCountLimit; }
      }

      /// <summary>
      /// When true, Send asks the shared client for UnlimitedRetries instead of RetryLimit; only
      /// exchanges sent afterwards are affected.
      /// </summary>
      public bool AllowSlowReplies
      {
         get { return _retryForever; }
         set { _retryForever = value; }
      }

      public string CommunicationStatistics
      {
         get
         {
            return "Errors for this connection:\n" + " Retries " + _resendCounter + "\n" +
                   " Device Initated Retries " + _deviceInitiatedResendCounter + "\n" + " Corrupt Packets " + _corruptCounter + "\n" +
                   " Framing Errors " + _framingErrorCounter;
         }
      }

      public int TotalErrorCount
      {
         get
         {
            return _corruptCounter + _framingErrorCounter + _resendCounter + _deviceInitiatedResendCounter;
         }
      }

      public bool HasPendingExchanges
      {
         get { return _sentExchanges.Count > 0; }
      }

      /// <summary>
      /// Uses priority 250 for callers that don't choose one.
      /// </summary>
      public void Send(IMessageExchange exchange)
      {
         Send(exchange, 250);
      }

      public void Send(IMessageExchange exchange, int priority)
      {
         // Sends after dispose are dropped with only a trace line; the exchange never gets a
         // reply.
         if (_isDisposed)
         {
            Trace.WriteLine(GetType() + ".Send() called after dispose().");
            return;
         }

         try
         {
            // The request is encoded into memory first so its EncodedData bytes can be handed to
            // the shared client as one message.
            var memoryDataStream = new MemoryDataStream(false, true);
            exchange.WriteRequestTo(memoryDataStream);
            var timeout = exchange.IsLarge ? _largeExchangeTimeout : _defaultTimeout;
            byte retries = _retryForever ? UnlimitedRetries : RetryLimit;
            // The timeout is passed in seconds as a float, and the priority is cast to ushort, so
            // values outside 0..65535 wrap.
            _sharedSerialClient.ExchangeMessages(_exchangeId, memoryDataStream.EncodedData, (float)timeout.TotalSeconds,
                                                 retries, (ushort)priority);
            // The exchange is registered only after the shared client accepted the message; if
            // ExchangeMessages throws, it is never tracked and the catch below ends the
            // connection.
            _sentExchanges.Add(_exchangeId, exchange);
            IncrementExchangeId();
         }
         catch (Exception e)
         {
            // Any failure here, including one from WriteRequestTo, ends the whole connection
            // rather than the single exchange.
            Trace.WriteLine(string.Format("{0}.Send() failure: {1}", GetType(), e));
            IndicateCommunicationFailed();
         }
      }

      /// <summary>
      /// The handler is read before Dispose because Dispose clears the event; subscribers therefore
      /// run against an already disposed connection.
      /// </summary>
      private void IndicateCommunicationFailed()
      {
         var handler = CommunicationFailed;
         Dispose();
         if (handler != null)
         {
            handler();
         }
      }

      /// <summary>
      /// The exchange object is aborted first, so a reply arriving later is dropped by
      /// CompleteExchange even when the id lookup below finds nothing.
      /// </summary>
      public void AbortMessageExchange(IMessageExchange exchange)
      {
         if (exchange.IsFinished)
         {
            return;
         }
         exchange.Abort();
         ushort exchangeId;
         // Exchanges never sent or already completed are not in the map, so only the local Abort
         // applies to them.
         if (!FindExchangeId(exchange, out exchangeId))
         {
            return;
         }
         try
         {
            _sharedSerialClient.AbortMessageExchanges(new[] { exchangeId });
         }
         catch (Exception e)
         {
            Trace.WriteLine(string.Format("{0}.AbortMessageExchange() failure: {1}", GetType(), e));
            IndicateCommunicationFailed();
         }
         _sentExchanges.Remove(exchangeId);
      }

      public bool IsOwner { get; private set; }

      /// <summary>
      /// Linear search by reference. When nothing matches, FirstOrDefault yields the default pair
      /// whose Value is null, so false with an id of 0 means not found.
      /// </summary>
      private bool FindExchangeId(IMessageExchange exchange, out ushort exchangeId)
      {
         KeyValuePair<UInt16, IMessageExchange> found = _sentExchanges.FirstOrDefault(id_exchg => exchange == id_exchg.Value);
         exchangeId = found.Key;
         return found.Value != null;
      }

      /// <summary>
      /// Advances at least once, then keeps going past ids still waiting for replies, so a wrapped
      /// counter never reuses an open id.
      /// </summary>
      private void IncrementExchangeId()
      {
         do
         {
            _exchangeId++;
         } while (_sentExchanges.ContainsKey(_exchangeId));
      }

      /// <summary>
      /// Same order as IndicateCommunicationFailed: capture, dispose, then notify, so a client
      /// reconnect always ends this connection object.
      /// </summary>
      private void Reconnecting()
      {
         var handler = ReconnectionStarted;
         Dispose();
         if (handler != null)
         {
            handler();
         }
      }

      private void ExchangeMessagesCompleted(ushort exchangeId, byte[] serverMessage, DateTime whenCompleted)
      {
         // Replies that arrive after Dispose are ignored; Dispose has already cleared
         // _sentExchanges.
         if (_isDisposed)
         {
            return;
         }
         CompleteExchange(exchangeId, serverMessage);
      }

      /// <summary>
      /// Ids not in the map are ignored. The entry is removed before the abort and null checks, so
      /// aborted exchanges and null replies never leave an id pending.
      /// </summary>
      private void CompleteExchange(ushort exchangeId, byte[] replyMessage)
      {
         if (!_sentExchanges.ContainsKey(exchangeId))
         {
            return;
         }
         IMessageExchange exchange = _sentExchanges[exchangeId];
         _sentExchanges.Remove(exchangeId);
         if (exchange.Aborted)
         {
            return;
         }
         if (replyMessage == null)
         {
            Trace.WriteLine("Null reply message.", "Servlink.Serial");
            return;
         }
         DeliverReply(exchange, replyMessage);
      }

      /// <summary>
      /// The reply bytes are wrapped in a DataStream and decoded by the exchange itself; leftover
      /// bytes are only traced, not treated as an error.
      /// </summary>
      private void DeliverReply(IMessageExchange exchange, byte[] replyMessage)
      {
         var inputDataStream = new DataStream(new MemoryStream(replyMessage), false, true);
         exchange.ReadReplyFrom(inputDataStream);
         if (inputDataStream.Length > inputDataStream.Position)
         {
            Trace.WriteLine("Reply was longer than expected");
         }
      }

      /// <summary>
      /// Event kinds without a case leave every counter unchanged.
      /// </summary>
      private void DiagnosticEvent(DiagnosticEventEnum diagnosticEvent, string message)
      {
         switch (diagnosticEvent)
         {
            case DiagnosticEventEnum.Retry:
               _resendCounter++;
               break;
            case DiagnosticEventEnum.BadPacket:
               _corruptCounter++;
               break;
            case DiagnosticEventEnum.DeviceInitiatedRetry:
               _deviceInitiatedResendCounter++;
               break;
            case DiagnosticEventEnum.FramingError:
               _framingErrorCounter++;
               break;
         }
      }

      /// <summary>
      /// Ownership is only ever gained here; nothing in this class sets IsOwner back to false.
      /// </summary>
      private void OwnershipAcquired()
      {
         IsOwner = true;
      }

      /// <summary>
      /// Converts a packet byte budget to usable data bytes: subtract 2, halve with integer
      /// division, subtract 4, never below zero. Example: 8 gives (8 - 2) / 2 - 4 = -1, clamped to
      /// 0.
      /// </summary>
      private static int MinimumDataBytesInPacket(int packetByteCount)
      {
         return Math.Max((packetByteCount - 2) / 2 - 4, 0);
      }
   }
}
