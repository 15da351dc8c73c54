/*
 * Enumerates the Kvaser channels and makes one builder per channel. Each builder keeps its channel
 * number, display name and synchronizing object and passes them to the KvaserCanChannel it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Obtanix.Utilities;
using canlibCLSNET;
namespace Obtanix.Can.Kvaser {
  public class KvaserCanChannelBuilder : ICanChannelBuilder {
    /// <summary>
    /// Static flag, so canInitializeLibrary runs only on the first call to CreateChannelBuilders in
    /// the process.
    /// </summary>
    private static Boolean _libraryInitialized;
    private readonly Int32 _channelNumber;
    private readonly String _canChannelIdentifier;
    private readonly ISynchronizeInvoke _synchronizingObject;

    public KvaserCanChannelBuilder(Int32 channelNumber, String canChannelIdentifier, ISynchronizeInvoke synchronizingObject) {
      _channelNumber = channelNumber;
      _canChannelIdentifier = canChannelIdentifier;
      _synchronizingObject = synchronizingObject;
    }

    public static ICanChannelBuilder[] CreateChannelBuilders(ISynchronizeInvoke synchronizingObject) {
      var channelBuilders = new List<ICanChannelBuilder>();
      try {
        if (!_libraryInitialized) {
          Canlib.canInitializeLibrary();
          _libraryInitialized = true;
        }
        // ChannelCount queries Canlib again on every loop test.
        for (var channelNum = 0; channelNum < ChannelCount; channelNum++) {
          var name = GetChannelName(channelNum);
          channelBuilders.Add(new KvaserCanChannelBuilder(channelNum, name, synchronizingObject));
        }

      } catch (Exception exception) {
        // Any failure, including a failed channel count, is only traced. The builders made so far
        // are returned, so the array may be empty.
        Trace.WriteLine(exception);
      }

      return channelBuilders.ToArray();
    }

    private static String GetChannelName(Int32 channelNum) {
      object name;
      Canlib.canGetChannelData(channelNum, Canlib.canCHANNELDATA_DEVDESCR_ASCII, out name);
      var dev = name as string;
      // The comparison ignores case. Example: a description "Device A" becomes "Kvaser Device A",
      // and one that already contains kvaser is kept as is.
      if (dev.IndexOf("Kvaser", StringComparison.InvariantCultureIgnoreCase) < 0) {
        dev = "Kvaser " + dev;
      }
      return dev;
    }

    private static Int32 ChannelCount {
      get {
        Int32 channelCount;
        if (Canlib.canGetNumberOfChannels(out channelCount) != Canlib.canStatus.canOK) {
          throw new Exception("Could not get the number of channels on the Kvaser CAN interface");
        }
        return channelCount;
      }
    }

    public ICanChannel CreateChannel(ICanApplicationProtocolFactory applicationProtocolFactory, BaudRateMode baudRate) {
      return new KvaserCanChannel(applicationProtocolFactory, _channelNumber, baudRate, _synchronizingObject);
    }

    public String CanChannelIdentifier {
      get {
        return _canChannelIdentifier;
      }
    }

  }
}
