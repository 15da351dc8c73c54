using System;
using Obtanix.Can;
using Obtanix.DataAccess;
using Obtanix.Xcp.Protocol;

namespace Obtanix.Automation
{
    /// <summary>
    /// Holds the CAN baud rate and the XCP command and response identifiers applied when a CAN
    /// network is configured.
    /// </summary>
    internal class XcpCanConfig : INetworkConfiguration
    {
        #region Private Fields

        BaudRateMode _baudRate;
        CanIdentifier _commandId;
        CanIdentifier _responseId;

        #endregion

        /// <summary>Constructor used to instantiate an XcpCanConfig</summary>
        /// <param name="baudRate">Baud rate of CAN Node (BaudRateMode Enum)</param>
        /// <param name="commandId">Command ID of CAN Monitoring Node (CanIdentifier)</param>
        /// <param name="responseId">Response ID of CAN Monitoring Node (CanIdentifier)</param>
        public XcpCanConfig(BaudRateMode baudRate, CanIdentifier commandId, CanIdentifier responseId)
        {
            // Values cast from integers that are not defined BaudRateMode members are refused
            // here, not later on the network.
            if (!Enum.IsDefined(typeof(BaudRateMode), baudRate))
            {
                throw new Exception("Baud rate is invalid");
            }
            _baudRate = baudRate;
            _commandId = commandId;
            _responseId = responseId;
        }

        /// <summary>Specific configuration set for a CAN type networks</summary>
        /// <param name="network">The network to be configured</param>
        public void ConfigureNetwork(INetwork network)
        {
            // Assumes a CAN network; other properties types make this cast throw.
            var canNetwork = ((CanNetwork.NetworkProperties)network.Properties);
            canNetwork.CurrentBaudRate = _baudRate;

            var props = new XcpProtocolProperties();
            // Only one device identifier is recorded: the command/response pair, named by the
            // command ID's text.
            props.LastConnectedDeviceIdentifiers = new XcpProtocolProperties.DeviceIdentifier[]
            {new XcpProtocolProperties.DeviceIdentifier(_commandId, _responseId, _commandId.ToString())};
            canNetwork.CurrentProtocol = props;
        }
    }
}
