/*
 * Builds a TCP connection to a device, preferring an SSH tunnel when the device's port 22 accepts
 * connections. Connect reuses stored credentials or else probes port 22. If the probe connects and
 * a credentials callback exists, the caller is asked for credentials; otherwise a plain socket
 * goes straight to the device port. With credentials, an SSH client is opened, a local forward on
 * the IPv6 loopback relays to the device port, and the socket connects to that forward. Once a
 * socket connects, a Reader starts and a connect packet is sent, and the device's reply reaches
 * AcceptConnect, which hands the socket to a new Connection. Socket callbacks are marshalled onto
 * the synchronizing object, and failures tear everything down and rearm a retry timer built around
 * Connect.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Common;
using Obtanix.DataAccess;
using static Obtanix.DataAccess.Device;
using Obtanix.DataAccess.Security;
using Obtanix.DataAccess.Status;
using Obtanix.Servlink.Tcp;
using static Obtanix.Tcp.NetworkProperties;
using Obtanix.Utility;
using SocketException = System.Net.Sockets.SocketException;

namespace Obtanix.Servlink.Tcp
{
   internal sealed class ConnectionBuilder : IConnectionBuilder, IDisposable, Reader.IListener
   {
      /// <summary>
      /// Both sizes go into the connect packet; the request size also sizes the output buffer.
      /// </summary>
      private const int MaximumReplySize = 4096;
      private const int MaximumRequestSize = 4096;
      private const int SendTimeoutMillisec = 1500;
      /// <summary>
      /// Milliseconds between retries, and also the time the device has to answer the connect
      /// packet once a socket is connected.
      /// </summary>
      private const int ConnectRetryInterval = 4000;
      private const int MaxConnectionRetries = 60;
      /// <summary>
      /// SSH host key names; the RSA name selects the RSA fingerprint, and any other name is
      /// checked against the DSA one.
      /// </summary>
      private const string RsaDescription = "ssh-rsa";
      private const string DsaDescription = "ssh-dss";
      private readonly DeviceIdentifier _deviceId;
      private readonly ISynchronizeInvoke _synchronizingObject;
      private Socket _socket;
      private System.IO.Stream _inputStream;
      private System.IO.Stream _outputStream;
      /// <summary>
      /// Non-null only while a build is in progress; Abort clears it, and the socket callbacks and
      /// StartConnectTimer treat null as cancelled.
      /// </summary>
      private Action<IConnection> _connectionEstablished;
      private Reader _reader;
      private Utility.Timer _connectTimer;
      private int _retries;
      private ForwardedPortLocal _sshPortForward;
      private SshClient _sshClient;
      private readonly Action<Exception, string> _connectionFailed;
      private CredentialsRequiredDelegate _credentialsRequired;

      public ConnectionBuilder(DeviceIdentifier deviceId, Action<Exception, string> connectionFailed, ISynchronizeInvoke synchronizingObject)
      {
         _deviceId = deviceId;
         _connectionFailed = connectionFailed;
         _synchronizingObject = synchronizingObject;
         // Each timer firing reruns Connect, which first tears down whatever the previous attempt
         // left open.
         _connectTimer = new Utility.Timer(Connect, null);
         _connectTimer.Interval = ConnectRetryInterval;
         _connectTimer.SynchronizingObject = _synchronizingObject;
      }

      /// <summary>
      /// Stored credentials are forgotten, so any later use of this builder must ask for them
      /// again.
      /// </summary>
      public void Dispose()
      {
         Abort();
         Credentials = null;
         _connectTimer.Dispose();
      }

      /// <summary>
      /// Credentials of the current connection. It can be store such that re-connects don't require supplying the credentials again.
      /// </summary>
      public object Credentials { get; private set; }

      /// <summary>
      /// Any earlier attempt is cancelled first, so its late callbacks see the cancelled state
      /// instead of completing.
      /// </summary>
      public void CreateConnection(Action<IConnection> finished, CredentialsRequiredDelegate credentialsRequired, Action<SessionStatus> statusChanged)
      {
         Abort();
         _connectionEstablished = finished;
         _credentialsRequired = credentialsRequired;
         _retries = 0;
         Connect();
      }

      public void WaitForReconnect(Action<IConnection> finished, Action<SessionStatus> statusChanged)
      {
         // Not supported by TCP connections. We always try to reconnect and never wait for user's input or something.
         CreateConnection(finished, _credentialsRequired, statusChanged);
      }

      /// <summary>
      /// Reuses the credentials callback from the last CreateConnection; stored Credentials, if
      /// any, are tried before it is consulted.
      /// </summary>
      public void Reconnect(Action<IConnection> finished, Action<SessionStatus> statusChanged)
      {
         CreateConnection(finished, _credentialsRequired, statusChanged);
      }

      private void Abort()
      {
         _connectionEstablished = null;
         Disconnect();
      }

      /// <summary>
      /// Releases resources in dependency order: reader, socket, tunnel, SSH client, nulling each
      /// so a second call is harmless. Stopping the timer last cancels a pending retry, so a path
      /// that wants one must call StartConnectTimer afterwards.
      /// </summary>
      private void Disconnect()
      {
         if (_reader != null)
         {
            _reader.Dispose();
            _reader = null;
         }

         if (_socket != null)
         {
            _socket.Close();
            _socket = null;
         }

         if (_sshPortForward != null)
         {
            _sshPortForward.Stop();
            _sshPortForward.Exception -= OnPortForwardError;
            _sshPortForward = null;
         }

         if (_sshClient != null)
         {
            _sshClient.HostKeyReceived -= _client_HostKeyReceived;
            // Errors while disconnecting the SSH client are ignored so that Dispose still runs.
            try
            {
               _sshClient.Disconnect();
            }
            catch
            {
            }

            _sshClient.Dispose();
            _sshClient = null;
         }
         _connectTimer.Stop();
      }

      public ISynchronizeInvoke SynchronizingObject
      {
         get { return _synchronizingObject; }
      }

      public string ConnectionIdentifier
      {
         get { return _deviceId.ToString(); }
      }

      /// <summary>
      /// SSH encrypted connection provides host key to let the other side (this object)
      /// to confirm that it is indeed connecting to correct endpoint.
      /// </summary>
      private static readonly byte[] RsaHostKeyFingerPrint = new byte[] { 0x81, 0x6D, 0x97, 0xD7, 0xB4, 0xB8, 0x37, 0x9E, 0xCA, 0x32, 0x39, 0xE4, 0x4F, 0xFD, 0x3F, 0x4F };
      /// <summary>
      /// Expected fingerprints for the two host key types, compared byte by byte in
      /// _client_HostKeyReceived.
      /// </summary>
      private static readonly byte[] DsaHostKeyFingerPrint = new byte[] { 0xd6, 0x8d, 0x0a, 0x6b, 0xb0, 0xbe, 0x28, 0xd4, 0x60, 0xb9, 0x79, 0x49, 0x27, 0x70, 0xd3, 0x4e };

      #region Reader.IListener Members

      /// <summary>
      /// Called from the Reader's background thread when the device answers the connect packet. The
      /// reader and streams are released and _socket is nulled, so a later Disconnect doesn't close
      /// the socket the new Connection now owns. The timer is stopped so no retry tears the new
      /// connection down.
      /// </summary>
      public void AcceptConnect(DataStream serviceData)
      {
         try
         {
            _reader.Dispose();
            _reader = null;
            var connection = Connection.CreateConnection(_socket, serviceData, _synchronizingObject);
            _socket = null;
            _inputStream = null;
            _outputStream = null;
            _connectTimer.Stop();
            _connectionEstablished(connection);
         }
         catch (Exception e)
         {
            // Only traced; if the failure came before the timer was stopped above, the
            // still-running timer retries the connect.
            Trace.WriteLine(string.Format("ConnectionBuilder.AcceptConnect( ) error on {0} \n{1}", _deviceId.Host, e.Message));
            Trace.WriteLine(e.StackTrace);
         }
      }

      public void AcceptMessage(DataStream serviceData)
      {
         // no inbound messages during connect
      }

      public void AcceptTransportError()
      {
         // no inbound messages during connect
      }

      /// <summary>
      /// Opens the SSH session, forwards a loopback port to the device's servlink port, and
      /// connects a local IPv6 socket to that forward; FinishConnecting then continues exactly as
      /// for a direct connection.
      /// </summary>
      private void OpenSshSocket(AccountBasedSecurityCredentials credentials)
      {
         try
         {
            _sshClient = new SshClient(_deviceId.Host, 22, credentials.Name, credentials.Password);
            _sshClient.HostKeyReceived += new EventHandler<HostKeyEventArgs>(_client_HostKeyReceived);
            // Connecting raises HostKeyReceived, whose CanTrust result decides whether the session
            // is accepted.
            _sshClient.Connect();

            // No local port is given, so the port actually used is read from BoundPort after
            // Start.
            _sshPortForward = new ForwardedPortLocal(IPAddress.IPv6Loopback.ToString(), _deviceId.Host, (uint) _deviceId.Port);
            _sshPortForward.Exception += OnPortForwardError;
            _sshClient.AddForwardedPort(_sshPortForward);
            _sshPortForward.Start();

            _socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            _socket.BeginConnect(IPAddress.IPv6Loopback, (int)_sshPortForward.BoundPort, FinishConnecting, null);
         }
         catch (Exception e)
         {
            Trace.WriteLine(string.Format("Unable to connect to host: {0} \n{1}", _deviceId.Host, e.Message));
            // Clearing credentials makes the next Connect probe port 22 and ask for credentials
            // again instead of retrying the same ones.
            Credentials = null;
            Disconnect();
            StartConnectTimer();
         }
      }

      /// <summary>
      /// Picks the expected fingerprint by key type and trusts the host only on an exact
      /// byte-for-byte match; a mismatch makes the SSH connect fail, and the catch in OpenSshSocket
      /// schedules a retry.
      /// </summary>
      void _client_HostKeyReceived(object sender, HostKeyEventArgs e)
      {
         var knownFingerPrint = e.HostKeyName.Equals(RsaDescription) ? RsaHostKeyFingerPrint : DsaHostKeyFingerPrint;
         e.CanTrust = ((IStructuralEquatable)e.FingerPrint).Equals(knownFingerPrint, StructuralComparisons.StructuralEqualityComparer);
      }

      /// <summary>
      /// Tears down and rearms the retry timer, like the other failure paths.
      /// </summary>
      public void OnPortForwardError(object sender, ExceptionEventArgs e)
      {
         Trace.WriteLine(string.Format("Unable to create tunnel to host: {0} \n{1}", _deviceId.Host, e.Exception.Message));
         Disconnect();
         StartConnectTimer();
      }

      /// <summary>
      /// The reader is started before the connect packet is written so the device's reply cannot
      /// arrive before anything is listening.
      /// </summary>
      private void SendConnectPacket()
      {
         try
         {
            _reader = new Reader(_inputStream, this);
            Packet.CreateConnect(MaximumReplySize, MaximumRequestSize).WriteTo(_outputStream);
         }
         catch (Exception e)
         {
            Trace.WriteLine(string.Format("ConnectionBuilder send connect packet failure on {0} \n{1}", _deviceId.Host, e.Message));
            Disconnect();
            StartConnectTimer();
         }
      }

      /// <summary>
      /// Does nothing after Abort, or once _retries exceeds MaxConnectionRetries.
      /// </summary>
      private void StartConnectTimer()
      {
         if (_connectionEstablished == null || _retries > MaxConnectionRetries)
         {
            return;
         }

         _connectTimer.Start();
      }

      /// <summary>
      /// Stored credentials skip both the port 22 probe and the credentials prompt.
      /// </summary>
      private void Connect()
      {
         Disconnect();
         if (Credentials != null)
         {
            OpenSshSocket((AccountBasedSecurityCredentials)Credentials);
         }
         else
         {
            CheckIfSshPortIsListening();
         }
      }

      /// <summary>
      /// Only tests whether port 22 accepts a TCP connection; FinishSshPortListeningCheck closes
      /// this socket again. A synchronous failure falls back to the direct port.
      /// </summary>
      private void CheckIfSshPortIsListening()
      {
         try
         {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.BeginConnect(_deviceId.Host, 22, FinishSshPortListeningCheck, null);
         }
         catch
         {
            Disconnect();
            TryConnectionOverServlinkPort();
         }
      }

      private void FinishSshPortListeningCheck(IAsyncResult result)
      {
         // The connect callback arrives on another thread, so the work is marshalled onto the
         // synchronizing object; a null _socket or _connectionEstablished means the attempt was
         // aborted or replaced meanwhile.
         _synchronizingObject.BeginInvoke((Action)(() =>
         {
            if (_connectionEstablished == null || _socket == null)
               return;
            var sshReady = _socket.Connected;
            _socket.Close();
            _socket = null;
            // An open SSH port without a credentials callback also falls back to the direct
            // connection.
            if (sshReady && _credentialsRequired != null)
            {
               // The caller answers asynchronously through CredentialsSupplied.
               _credentialsRequired(ConnectionIdentifier, CredentialsSupplied);
            }
            else
            {
               TryConnectionOverServlinkPort();
            }
         }), new object[0]);
      }

      private void TryConnectionOverServlinkPort()
      {
         try
         {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.BeginConnect(_deviceId.Host, _deviceId.Port, FinishConnecting, null);
         }
         catch (Exception e)
         {
            Trace.WriteLine(string.Format("Unable to establish connection to host: {0} \n{1}", _deviceId.Host, e.Message));
            Disconnect();
            StartConnectTimer();
         }
      }

      private void CredentialsSupplied(AccountBasedSecurityCredentials credentials)
      {
         // A missing answer ends the build through _connectionFailed without arming a retry.
         if(credentials == null)
         {
            var message = "Security credentials were not supplied. ";
            Trace.WriteLine(message + ConnectionIdentifier);
            _connectionFailed(new NullReferenceException(message), ConnectionIdentifier);
            return;
         }
         Credentials = credentials;
         OpenSshSocket((AccountBasedSecurityCredentials)Credentials);
      }

      private void FinishConnecting(IAsyncResult result)
      {
         // Marshalled like the port check; reached from both the direct and the tunnelled path.
         _synchronizingObject.BeginInvoke((Action)(() =>
         {
            if (_connectionEstablished == null || _socket == null)
               return;
            // Read before EndConnect so that a failure on a socket that had connected is traced,
            // while a plain refusal is not.
            var isConnected = _socket.Connected;
            try
            {
               _socket.EndConnect(result);
               _socket.SendTimeout = SendTimeoutMillisec;
               _socket.NoDelay = true;
               // The network stream owns the socket; writes go through a buffer that
               // Packet.WriteTo flushes.
               _inputStream = new NetworkStream(_socket, true);
               _inputStream.ReadTimeout = Int32.MaxValue;
               _outputStream = new System.IO.BufferedStream(_inputStream, MaximumRequestSize);
               SendConnectPacket();
            }
            catch (Exception e)
            {
               if (isConnected)
                  Trace.WriteLine(string.Format("ConnectionBuilder finish connecting failure on {0} \n{1}", _deviceId.Host, e.Message));
               Disconnect();
            }
            finally
            {
               // Runs on success too: the timer then acts as a deadline for the connect reply, and
               // AcceptConnect stops it when the reply arrives.
               StartConnectTimer();
            }
         }), new object[0]);
      }
      #endregion
   }
}
