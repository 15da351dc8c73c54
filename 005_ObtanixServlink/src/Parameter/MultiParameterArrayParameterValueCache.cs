/*
 * Presents one array parameter whose elements are separate basic parameters, obtained from the
 * parameter document, with one element per descriptor in the multi-parameter array. A read fans
 * out an UpdateValue to every element and tracks the outstanding ones in _pendingUpdateParameters.
 * The combined ValueUpdated event fires whenever an element reports and all elements are valued. A
 * write fans out to a range of elements, and _pendingWritesCount with _writeSucceeded collapses
 * the individual completions into one callback to the caller. Abort methods detach from the
 * elements and reset this bookkeeping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;
using Obtanix.Servlink.Request;

namespace Obtanix.Servlink.Parameter
{
  // It represents a multiparameterarray on servlink.
  internal class MultiParameterArrayParameterValueCache : IArrayParameterValueCache, IUpdateValue
  {
    #region Instance variables

    readonly ParameterDescriptor _descriptor;
    IBasicParameter[] _parameters;
    ISession _session;
    Action<IUpdateValue> _valueUpdated;
    WriteFinishedDelegate _writeFinished;
    /// <summary>
    /// Element writes not yet reported. A nonzero value is what IsWriting reports, and it blocks
    /// new writes.
    /// </summary>
    uint _pendingWritesCount;
    /// <summary>
    /// AND of the element write results for the current batch. It is reset to true after the batch
    /// callback.
    /// </summary>
    bool _writeSucceeded = true;
    /// <summary>
    /// Elements asked to update that have not reported back. While this list is non-empty,
    /// UpdateValue does nothing.
    /// </summary>
    List<IUpdateValue> _pendingUpdateParameters = new List<IUpdateValue>();

    #endregion

    #region Instance functions

    public MultiParameterArrayParameterValueCache(ISession session, IParameterDocument paramDocument, ParameterDescriptor descriptor)
    {
      _descriptor = descriptor;

      // _descriptor must be set before this call because DataTypeDescriptor reads it. Session is
      // set after it because the setter's AbortReadRequest walks _parameters.
      InitializeParameters(DataTypeDescriptor.ElementDescriptors, paramDocument);
      Session = session;
    }

    /// <summary>
    /// Element i is looked up under the escaped name plus "[i]", for example Gain[0], Gain[1]. It
    /// throws if the document returns null for any element.
    /// </summary>
    void InitializeParameters(ArrayList elementDescriptors, IParameterDocument paramDocument)
    {
      _parameters = new IBasicParameter[elementDescriptors.Count];

      int i = 0;

      RangeLimitDescriptor max = _descriptor.Maximum;
      RangeLimitDescriptor min = _descriptor.Minimum;

      foreach (MultiParamArrayElementDescriptor elementDescriptor in elementDescriptors)
      {
        // For read-only descriptors, each element keeps the whole parameter's minimum and maximum.
        // Otherwise, it gets limits derived through ElementRangeLimit.
        if (!_descriptor.IsReadOnly)
        {
          min = DataTypeDescriptor.ElementRangeLimit(_descriptor.Minimum);
          max = DataTypeDescriptor.ElementRangeLimit(_descriptor.Maximum);
        }

        ParameterDescriptor paramDescriptor = new ParameterDescriptor(_descriptor.Name.EscapedName + "[" + i + "]",
            elementDescriptor.CommunicationProperties,
            null,
            _descriptor.Access,
            true,
            elementDescriptor.DataType,
            _descriptor.ReadSecurityLevel,
            _descriptor.WriteSecurityLevel,
            null,
            min,
            max,
            null, null,
            elementDescriptor.NonVolatileGroupId);

        _parameters[i] = paramDocument.Parameter(paramDescriptor);
        if (_parameters[i] == null)
          throw new Exception("Array element parameter " + paramDescriptor.Name + " could not be found.");
        i++;
      }
    }

    public void Dispose()
    {
      AbortReadRequest();
      AbortWriteRequest();
    }

    public event Action<IUpdateValue> ValueUpdated
    {
      add
      {
        // A delegate already in the invocation list is not added twice. A new subscriber is called
        // at once if every element is already valued.
        if (_valueUpdated != null && (Array.IndexOf(_valueUpdated.GetInvocationList(), value) >= 0))
        {
          // Subscriber was added before
          return;
        }

        _valueUpdated += value;
        if (IsValued)
        {
          value(this);
        }
      }

      remove
      {
        // Removing the last subscriber detaches from all elements and clears pending updates via
        // BeUnvalued.
        _valueUpdated -= value;
        if (_valueUpdated == null)
        {
          BeUnvalued();
        }
      }
    }

    /// <summary>
    /// Applies the same duplicate check as the event's add accessor, but never calls the subscriber
    /// immediately.
    /// </summary>
    public void SubscribeValueUpdatedNoImmediateCallback(Action<IUpdateValue> valueUpdated)
    {
      if (_valueUpdated != null && (Array.IndexOf(_valueUpdated.GetInvocationList(), valueUpdated) >= 0))
      {
        // Subscriber was added before
        return;
      }

      _valueUpdated += valueUpdated;

    }

    public TextValue GetElementValue(uint index)
    {
      // Builds the full TextValues array and indexes it. An index past the element count throws
      // from the array access.
      return TextValues[(int)index];
    }

    #region Value

    /// <summary>
    /// The getter requires every element to be valued and wraps the element values in one
    /// TextValue.
    /// </summary>
    public TextValue TextValue { get { if (!IsValued) throw new InvalidOperationException("Parameter is not valued"); return new TextValue(TextValues); } set { throw new Exception("The method or operation is not implemented."); } }

    public TextValue[] TextValues
    {
      get
      {
        return Array.ConvertAll(_parameters, param => param.TextValue);
      }
    }


    #endregion

    public void BeUnvalued()
    {
      AbortReadRequest();
    }
    
    public void AbortReadRequest()
    {
      // Element handlers are removed only while connected, but the pending list is always cleared,
      // so IsUpdating becomes false.
      if (_session != null && _session.IsConnected)
      {
        foreach (var parameter in _parameters)
        {
          parameter.ValueUpdated -= ParameterValueUpdated;
        }
      }
      _pendingUpdateParameters.Clear();
    }
    public void AbortWriteRequest()
    {
      if (_session != null && _session.IsConnected)
      {
        foreach (IBasicParameter param in _parameters)
        {
          param.AbortWriteRequest();
        }
      }
      // A count of zero makes SubordinateWriteFinished ignore any late element completions.
      _writeFinished = null;
      _pendingWritesCount = 0;
    }
    #region Write
    
    public bool WriteAllowed
    {
      get
      {
        return _session != null && _session.IsConnected && !IsWriting;
      }
    }

    public bool IsWriting
    {
      get
      {
        return _pendingWritesCount != 0;
      }
    }

    /// <summary>
    /// Writes newValues[i] to element beginIndex + i. For example, beginIndex 2 with three values
    /// writes elements 2, 3 and 4. It throws while an earlier batch is pending.
    /// </summary>
    public void WriteValues(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null)
    {
      if (IsWriting)
      {
        throw new InvalidOperationException(string.Empty);
      }

      for (int i = 0; i < newValues.Length; i++)
      {
        _parameters[i + beginIndex].WriteValue(newValues[i], SubordinateWriteFinished, priority, writeLock);
      }
      _pendingWritesCount = (uint)newValues.Length;
      _writeFinished = writeFinished;
    }

    /// <summary>
    /// Same batching as WriteValues, but each element is written through WriteValue2.
    /// </summary>
    public void WriteValues2(uint beginIndex, TextValue[] newValues, WriteFinishedDelegate writeFinished, int priority, object writeLock = null)
    {
      if (IsWriting)
      {
        throw new InvalidOperationException(string.Empty);
      }

      for (int i = 0; i < newValues.Length; i++)
      {
        _parameters[i + beginIndex].WriteValue2(newValues[i], SubordinateWriteFinished, priority, writeLock);
      }
      _pendingWritesCount = (uint)newValues.Length;
      _writeFinished = writeFinished;
    }

    #endregion
    #region Read

    /// <summary>
    /// True only when every element is valued, which also holds for an array with no elements.
    /// </summary>
    public bool IsValued
    {
      get
      {
        foreach (IBasicParameter basicParam in _parameters)
        {
          if (!basicParam.IsValued)
          {
            return false;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Fires the combined event on each element report once all elements are valued, not only after
    /// the last pending element reports.
    /// </summary>
    void ParameterValueUpdated(IUpdateValue parameter)
    {
      _pendingUpdateParameters.Remove(parameter);
      // Are we valued and is there something to update?
      if (IsValued)
      {
        _valueUpdated(this);
      }
    }


    #endregion

    int Size
    {
      get
      {
        return ((IArrayDescriptor)_descriptor.DataTypeDescriptor).Size;
      }
    }
    public DataAccess.ISession Session
    {
      get
      {
        return _session;
      }
      set
      {
        // The `as` cast turns a session of any other type into null, which makes WriteAllowed
        // false.
        _session = value as ISession;
        AbortReadRequest();
      }
    }

    public bool IsReadRestricted
    {
      get { return !_session.AuthorizedAt(_descriptor.ReadSecurityLevel); }
    }
    public bool IsWriteRestricted
    {
      get { return !_session.AuthorizedAt(_descriptor.WriteSecurityLevel); }
    }

    public bool IsMultiParameterArray
    {
      get { return true; }
    }

    
    public bool HasChanges { get; private set; }
    public event Action Changed;

    public void ClearChanges()
    {}

    bool IsUpdating
    {
      get { return _pendingUpdateParameters.Count > 0; }
    }

    public void UpdateValue()
    {
      UpdateValue(250);
    }
    /// <summary>
    /// Returns if any element update is still outstanding. Otherwise it registers every element as
    /// pending, subscribes to it, and requests its value with the given priority; the parameterless
    /// overload passes 250.
    /// </summary>
    public void UpdateValue(int priority)
    {
      // Is there already an update?
      if (IsUpdating)
        return;
      foreach (IBasicParameter parameter in _parameters)
      {
        _pendingUpdateParameters.Add(parameter);
        parameter.ValueUpdated += ParameterValueUpdated;
        parameter.UpdateValue(priority);
      }
    }

    #endregion

    public DateTime ValueUpdatedTime
    {
      get
      {
        throw new NotImplementedException();
      }
      set
      {
        throw new NotImplementedException();
      }
    }

    private MultiParameterArrayDescriptor DataTypeDescriptor
    {
      get
      {
        return (MultiParameterArrayDescriptor)_descriptor.DataTypeDescriptor;
      }
    }

    private void SubordinateWriteFinished(bool succeeded)
    {
      // A callback that arrives after the write was aborted has no pending write to count down.
      if (_pendingWritesCount == 0)
        return;
      --_pendingWritesCount;

      // For example, three completions of true, false and true count 3 down to 0 and deliver
      // false.
      _writeSucceeded &= succeeded;

      // Is this the last pending write finished?
      if (_pendingWritesCount == 0 && _writeFinished != null)
      {
        // Write is finished, call owner
        WriteFinishedDelegate localWriteFinished = _writeFinished;
        // The field is cleared before invoking so that this batch's callback is delivered once.
        // _writeSucceeded is reset only after the callback returns.
        _writeFinished = null;

        localWriteFinished(_writeSucceeded);
        _writeSucceeded = true;
      }
    }
  }
}
