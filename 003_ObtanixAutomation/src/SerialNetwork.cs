using System;
using Obtanix.DataAccess;
using Obtanix.Sid;
using Obtanix.Illustrator.Application;
using Obtanix.Illustrator.Sid;
using Obtanix.IO.Dio.Cts;
using Obtanix.IO.Dio.Cts.Serial;
using Obtanix.ServiceProvider;
using Obtanix.Servlink;
using Obtanix.Servlink.Serial;
using Obtanix.Xcp.Protocol;

namespace Obtanix.Automation
{
    public class SerialNetwork : Network
    {
        string _port;
        BaudRateMode _baudRate;

        internal SerialNetwork(string portName, SerialBaudRate baudRate, IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _port = portName;
            // Rejects values cast from integers that match no SerialBaudRate member, before the
            // name-based conversion below is tried.
            if (!Enum.IsDefined(typeof(SerialBaudRate), baudRate))
            {
                throw new System.ArgumentException("Baud rate is invalid.");
            }

            // SerialBaudRate and BaudRateMode are mapped by member name, not by numeric value, so
            // every defined SerialBaudRate name must also exist in BaudRateMode or Enum.Parse
            // throws here.
            _baudRate = (BaudRateMode)Enum.Parse(typeof(BaudRateMode), baudRate.ToString());

        }

        /// <summary>Creates session on the network configured by the given arguments</summary>
        /// <param name="sidLocation">Location to look for the SID files. Mostly used for legacy apps</param>
        /// <param name="password">Password for specified security level</param>
        /// <param name="securityLevel">Level of security for the password</param>
        /// <returns>New session</returns>
        public Session CreateServlinkSession(string sidLocation, string password, int securityLevel)
        {
            // The device name is left empty and the port name selects the target; credentials
            // carry the security level together with its password.
            return CreateSession(string.Empty, sidLocation, _port, new SecurityCredentials(securityLevel,password));
        }

        /// <summary>Program a MicroNet or CPC</summary>
        /// <param name="filePath">Path to the trimfile/pidfile/DSPFlashBinary</param>
        /// <param name="securityPasswordProvider">Callback for when a security password is required</param>
        /// <param name="progressUpdated">Callback for progress change event</param>
        public void ProgramDeviceServlink(string filePath, ISecurityPasswordProvider securityPasswordProvider, Action<Progress> progressUpdated)
        {
            // No SID provider and no credentials are passed; passwords are asked for through the
            // callback during loading. The session is disposed as soon as loading returns or
            // throws.
            using (var session = CreateSession(string.Empty, (ISidDocumentProvider)null, _port, null))
            {
                session.LoadApplication(filePath, securityPasswordProvider, progressUpdated);
            }
        }

        /// <summary>Program a MicroNet or CPC</summary>
        /// <param name="filePath">Path to the trimfile/pidfile/DSPFlashBinary</param>
        /// <param name="securityPasswordProvider">Callback for when a security password is required</param>
        /// <param name="progressAdapter">ProgressAdapter for progress change event</param>
        public void ProgramDeviceServlink(string filePath, ISecurityPasswordProvider securityPasswordProvider, ProgressAdapter progressAdapter)
        {
            // A null adapter becomes a null progress action rather than an error.
            ProgramDeviceServlink(filePath, securityPasswordProvider, progressAdapter != null ? progressAdapter.ProgressAction : null);
        }

        protected override void ConfigureNetwork(INetwork network)
        {
            // The cast assumes the base class only hands over serial Servlink networks; any other
            // properties type throws InvalidCastException.
            var networkProperties = (ServlinkSerialNetwork.NetworkProperties)network.Properties;
            networkProperties.BaudRateMode= _baudRate;

        }
        /// <summary>
        /// Returns the first BaudRateMode whose name contains the text, in Enum.GetNames order, so
        /// a short fragment can match several names. Null, empty or unmatched text gives the zero
        /// value.
        /// </summary>
        BaudRateMode GetBaudRateMode(string baudRate)
        {
            BaudRateMode baudRateMode = (BaudRateMode)0;
            if (string.IsNullOrEmpty(baudRate))
            {
                return baudRateMode;
            }
            foreach (string name in Enum.GetNames(typeof(BaudRateMode)))
            {
                if (name.Contains(baudRate))
                {
                    baudRateMode = (BaudRateMode)Enum.Parse(typeof(BaudRateMode), name);
                    break;
                }
            }
            return baudRateMode;
        }
    }
}
