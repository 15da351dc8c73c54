/*
 * Implements an event status parameter over a Servlink connection, handling both commands and
 * status reads. A command is a single write to the command handle. When event selection is
 * supported, it is two chained writes: first the event id to the selector handle, then the command
 * value. A read first fetches a 32-bit state value. On the initial read, or when that value has
 * changed, it clears Values and reads the event structures in successive array reads until a read
 * fails. _readRequest holds whichever request is in flight, and its being non-null is what
 * IsUpdating reports.
 */
using System;
using System.Collections.Generic;
using Obtanix.DataAccess;
using Obtanix.DataAccess.ParameterInformation;
using Obtanix.Servlink.Request;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Parameter
{
  // Legacy version of an Event Status Parameter.
  internal class EventStatusParameter : DataAccess.EventStatusParameter
  {
    #region Instance variables

    /// <summary>
    /// Element index where the next ReadArray starts. It is reset to 0 for each state read and
    /// advanced by the number of elements each successful read returns.
    /// </summary>
    int _nextReadIndex;
    /// <summary>
    /// State value from the previous read. A different value forces the event array to be reread.
    /// </summary>
    int _arrayState;
    /// <summary>
    /// The request currently in flight for the read chain. Each step replaces it, and it is set to
    /// null when the chain ends or is aborted.
    /// </summary>
    Request.Request _readRequest;
    /// <summary>
    /// Kept between the selector write and its completion, because WriteSelectorFinished receives
    /// only the request.
    /// </summary>
    EventStatusDescriptor.CommandDescriptor _executingCommand;
    /// <summary>
    /// Signed 32-bit descriptor shared by the selector write and the state read.
    /// </summary>
    readonly IntegerDescriptor _int32Descriptor = new IntegerDescriptor(32, true);

    #endregion

    #region Instance functions

    public EventStatusParameter(Session session, EventStatusDescriptor descriptor) : base(session, descriptor)
    {
    }

    protected override bool IsUpdating
    {
      get { return _readRequest != null; }
    }

    IConnection Connection
    {
      get { return ((Session)Session).Connection; }
    }

    protected override void AbortReadRequest()
    {
      // The exchange is aborted only while the session is connected, but the request is forgotten
      // in every case.
      if (_readRequest != null && Session != null && Session.IsConnected)
      {
        Connection.AbortMessageExchange(_readRequest);
      }
      _readRequest = null;
    }

    #region Command

    /// <summary>
    /// Without selection support, only a command-all is accepted and eventId is ignored. With
    /// selection support, the command is not sent until the selector write succeeds, and a failed
    /// selector write drops the command.
    /// </summary>
    protected override void Command(EventStatusDescriptor.CommandDescriptor command, int eventId)
    {
      if (!Descriptor.IsSelectionSupported)
      {
        if (!command.IsCommandAll)
          throw new InvalidOperationException("Command with selected events not supported");
        BeginCommand(command);
        return;
      }

      // Write the command selector value
      DataStream writeStream = new MemoryDataStream(false, true);
      writeStream.WriteInt32(eventId);
      _executingCommand = command;
      WriteValue request = new WriteValue
          (
          Descriptor.SelectorCommunicationProperties.ServlinkHandle.Value,
          writeStream,
          _int32Descriptor,
          WriteSelectorFinished
          );

      Connection.Send(request);
    }

    void WriteSelectorFinished(Request.Request request)
    {
      if (!request.DidSucceed)
      {
        System.Diagnostics.Trace.WriteLine(this.GetType().Name + " Command selector write failed with result " + request.ResultCode, GetType().Assembly.FullName);
        return;
      }
      BeginCommand(_executingCommand);
    }

    protected override void BeginCommand(EventStatusDescriptor.CommandDescriptor command)
    {
      DataStream writeStream = new MemoryDataStream(false, true);
      // The invoke value is encoded with the command's own data type, not the 32-bit selector
      // type.
      command.DataTypeDescriptor.WriteValueToStream(command.InvokeValue, writeStream);

      WriteValue request = new WriteValue
         (
         Descriptor.CommandCommunicationProperties.ServlinkHandle.Value,
         writeStream,
         command.DataTypeDescriptor,
         CommandFinished
         );

      Connection.Send(request);
    }

    void CommandFinished(Request.Request request)
    {
      System.Diagnostics.Trace.WriteLineIf(!request.DidSucceed, GetType().Name + " Command failed with result " + request.ResultCode,
                                           GetType().Assembly.FullName);
      // A fresh read is started whether or not the command write succeeded.
      UpdateValue();
    }

    #endregion

    #region Read

    protected override void BeginReadEventsState()
    {
      _nextReadIndex = 0;
      _readRequest = new ReadValue
      (
            Descriptor.StateCommunicationProperties.ServlinkHandle.Value,
            _int32Descriptor,
            EventsStateUpdated
      );
      Connection.Send(_readRequest);
    }

    void EventsStateUpdated(Request.Request request)
    {
      if (!_readRequest.DidSucceed)
      {
        System.Diagnostics.Trace.WriteLine(GetType() + " failed to read array state. Result code: " + _readRequest.ResultCode, "Servlink");
        _readRequest = null;
        return;
      }

      // The state value is read as an int and used as the array length to compare against
      // _arrayState.
      int arrayLength = ((ReadValue) _readRequest).Value.AsInt();

      // If performing initial read or if the size has changed we need to read the array
      if (IsInitialRead || arrayLength != _arrayState)
      {
        _arrayState = arrayLength;

        // Cleared because EventsUpdated appends to Values rather than replacing them.
        Values.Clear();
        BeginReadEvents();
        return;
      }

      // Size has not changed, we're done here
      _readRequest = null;
      // The state is unchanged, so the existing Values stand and the update is signalled with
      // false.
      SignalUpdated(false);
    }

    void BeginReadEvents()
    {
      // Reads structures starting at _nextReadIndex, using the layout built by
      // CreateStructureDescriptor.
      _readRequest = new ReadArray
      (
        Descriptor.CommunicationProperties.ServlinkHandle.Value,
        CreateStructureDescriptor(),
        _nextReadIndex,
        ushort.MaxValue,
        EventsUpdated
      );

      Connection.Send(_readRequest);
    }

    /// <summary>
    /// Keeps attribute order and skips constant attributes. For example, attributes A (constant), B
    /// and C yield a structure of B then C.
    /// </summary>
    StructureDescriptor CreateStructureDescriptor()
    {
      List<IDataTypeDescriptor> descriptors = new List<IDataTypeDescriptor>();

      foreach (var attr in Descriptor.Attributes)
      {
        if (!attr.IsConstant)
        {
          descriptors.Add(attr.DataTypeDescriptor);
        }
      }

      return new StructureDescriptor(descriptors.ToArray());
    }

    void EventsUpdated(Request.Request request)
    {
      // When nobody listens any more, the chain stops without signalling and leaves Values empty.
      if (!HasStatusChangedListeners)
      {
        Values.Clear();
        AbortReadRequest();
        return;
      }

      if (_readRequest.DidSucceed)
      {
        ReadArray readArray = (ReadArray) _readRequest;
        foreach (TextValue value in readArray.Values)
        {
          Values.Add(new DataAccess.Structure(value.Elements));
        }

        // For example, a first read returning 10 elements makes the next read start at index 10. A
        // successful read always triggers another read, so the chain ends only on a failure.
        _nextReadIndex += readArray.Values.Length;

        // If we did not read all events, do another read
        BeginReadEvents();
        return;
      }
      else
      {
        // In case we read a little too much, just ignore the error
        if (_readRequest.ResultCode == 2)
        {
          // Result code 2 ends the chain normally. It keeps the collected Values and is the only
          // path here that clears IsInitialRead.
          IsInitialRead = false;
          _readRequest = null;
        }
        else
        {
          // Any other failure empties Values and leaves IsInitialRead unchanged, yet the update is
          // still signalled with true below.
          System.Diagnostics.Trace.WriteLine(GetType() + " " + Descriptor.Name + " ReadArray failed. Result code: " + _readRequest.ResultCode, "Servlink");
          AbortReadRequest();
          Values.Clear();
        }
      }

      // Signal status change
      SignalUpdated(true);
    }
    #endregion

    #endregion
  }
}
