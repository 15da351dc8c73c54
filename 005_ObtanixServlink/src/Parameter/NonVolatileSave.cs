/*
 * Saves non-volatile groups one after another by invoking a device function with each group id.
 * The constructor starts the first write. Each successful write calls SaveNextGroup, which moves
 * to the next id, and after the last id the finished delegate runs. A failed write reports through
 * the failure delegate and stops the sequence. Session disposal or reconnection also reports
 * failure. Dispose disposes the write in progress and unsubscribes from the session.
 */
using Obtanix.DataAccess;
using System;
using System.ComponentModel;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
  class NonVolatileSave : IDisposable
  {
    private const int READY_VALUE = 0;
    private readonly uint[] _groupIds;
    /// <summary>
    /// Starts at -1 so the first SaveNextGroup increments it to index 0.
    /// </summary>
    private int _currentlySavingGroupIdIndex = -1;
    private Action _saveFinishedDelegate;
    private SaveFailedDelegate _saveFailedDelegate;
    private IDisposable _functionWrite;
    private IFunctionDescriptor _functionDescriptor;
    private IParameterDocument _paramDocument;
    private ISynchronizeInvoke _synchronizeObject;
    private DataAccess.ISession _session;

    public NonVolatileSave(IFunctionDescriptor functionDescriptor, uint[] groupIds, Action saveFinishedDelegate,
     SaveFailedDelegate saveFailedDelegate, IParameterDocument paramDocument, ISynchronizeInvoke synchronizeObject, DataAccess.ISession session)
    {
      _saveFinishedDelegate = saveFinishedDelegate;
      _saveFailedDelegate = saveFailedDelegate;
      _functionDescriptor = functionDescriptor;
      _groupIds = groupIds;
      _paramDocument = paramDocument;
      _synchronizeObject = synchronizeObject;
      _session = session;
      // Both session events route to the same failure report.
      _session.Disposed += ConnectionLost;
      _session.Reconnecting += ConnectionLost;
      // The save starts during construction. With an empty groupIds array, the finished delegate
      // is called before the constructor returns.
      SaveNextGroup();
    }

    public void Dispose()
    {
      if(_functionWrite != null)
      {
        _functionWrite.Dispose();
        _functionWrite = null;
      }
      ClearListeners();
    }

    private void ClearListeners()
    {
      if(_session != null)
      {
        _session.Disposed -= ConnectionLost;
        _session.Reconnecting -= ConnectionLost;
      }
    }

    private void WriteFailed(string error)
    {
      // Session listeners are detached before reporting, and no further groups are written.
      ClearListeners();
      _saveFailedDelegate(error);
    }

    private void WriteFinished()
    {
      SaveNextGroup();
    }

    private void SaveNextGroup()
    {

      // For example, with groupIds {4, 7}, index 0 writes "4", its completion moves to index 1 and
      // writes "7", and the next call finds 2 >= 2 and finishes. Session listeners stay attached
      // on that path until Dispose.
      _currentlySavingGroupIdIndex ++;
      if(_currentlySavingGroupIdIndex >= _groupIds.Length)
      {
        _saveFinishedDelegate();
        return;
      }
      // The descriptor type is tested in this order. The first two kinds get the id as a
      // one-element array formatted with the invariant culture. If no kind matches, no write
      // starts and neither delegate is called.
      if (_functionDescriptor is FunctionDescriptor)
      {
        _functionWrite = new FunctionWrite((FunctionDescriptor) _functionDescriptor,
                                           new[]
                                             {
                                               new TextValue(
                                                 _groupIds[_currentlySavingGroupIdIndex].ToString(),
                                                   System.Globalization.CultureInfo.InvariantCulture)
                                             },

                                           WriteFinished, WriteFailed, _paramDocument, _synchronizeObject, null);
        return;
      }
      if(_functionDescriptor is LegacyFunction1Descriptor)
      {
        _functionWrite = new LegacyFunction1Write((LegacyFunction1Descriptor) _functionDescriptor,
          new[] {new TextValue(_groupIds[_currentlySavingGroupIdIndex].ToString(), System.Globalization.CultureInfo.InvariantCulture) },

        WriteFinished, WriteFailed, _paramDocument, _synchronizeObject, null);
        return;
      }
      if(_functionDescriptor is LegacyFunction2Descriptor)
      {
        _functionWrite = new LegacyFunction2Write((LegacyFunction2Descriptor) _functionDescriptor,
          new TextValue(_groupIds[_currentlySavingGroupIdIndex].ToString()),
         WriteFinished, WriteFailed, _paramDocument, _synchronizeObject, null);
        return;
      }
      if(_functionDescriptor is LegacyFunction3Descriptor)
      {
        _functionWrite = new LegacyFunction3Write((LegacyFunction3Descriptor) _functionDescriptor,
          new TextValue(_groupIds[_currentlySavingGroupIdIndex].ToString()),
           WriteFinished, WriteFailed, _paramDocument, _synchronizeObject, null);
      }
    }

    /// <summary>
    /// Reports failure with a fixed message but leaves the listeners and any write in progress in
    /// place.
    /// </summary>
    private void ConnectionLost(DataAccess.ISession session)
    {
       _saveFailedDelegate("Connection with the device was lost.  The device settings were partially saved and may need to be resaved.");
    }
  }
}
