using System;
using System.ComponentModel;
using Obtanix.DataAccess;
using Obtanix.Servlink.Request;

namespace Obtanix.Servlink.Serial
{
    /// <summary>
    /// Makes Servlink sessions with the device on a serial line, through the shared serial host's
    /// client: the device is asked for its application identifier first, then the session gets its
    /// SID and parameter document as on TCP/IP. One exchange is sent at a time, with the host's
    /// buffer sizes of a TCP/IP connection.
    /// </summary>
    public class ApplicationProtocolFactory
    {
        private const byte MaxExchangeCount = 1;
        private const ushort MaximumRequestSize = 4096;
        private const ushort MaximumReplySize = 4096;

        /// <summary>
        /// Hands the session to sessionCreated, or tells failed the device's refusal or a symbol
        /// table that cannot be read; a device that does not answer calls neither.
        /// </summary>
        public void CreateSession(SharedSerialClient client, ISynchronizeInvoke synchronizingObject, Action<Session> sessionCreated, Action<Exception> failed)
        {
            var connection = new Connection(client, MaxExchangeCount, MaximumRequestSize, MaximumReplySize, synchronizingObject, true);
            connection.Send(new GetApplicationId(request =>
            {
                if (request.DidSucceed)
                {
                    Tcp.ApplicationProtocolFactory.ReadSid(new Session(connection, ((GetApplicationId)request).ApplicationId, null), "on the serial line",
                        sessionCreated, (exception, device) => failed(exception));
                    return;
                }
                connection.Dispose();
                failed(new InvalidOperationException("The device did not give its application identifier (result code " + request.ResultCode + ")."));
            }));
        }
    }
}
