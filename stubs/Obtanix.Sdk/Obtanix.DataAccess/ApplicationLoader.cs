// Stands in for the Obtanix SDK (Obtanix.DataAccess): the programming service, which loads an application file into the
// device of a session in blocks, reporting progress as percent done (0 to 100). The stood-in devices take the file's
// bytes plainly as their application. An XCP device (simulated memory) takes it in process once its programming is
// unlocked through the seed & key library, when one is given; a library that cannot be loaded here fails, saying so.
// A Servlink device takes it through requests on the session's connection (service 7: offset, length and bytes of a
// block; the block at offset 0 starts a new application); the stood-in Servlink device has no security levels, so the
// password provider is never asked. A file that cannot be read fails at once.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Obtanix.Utility;

namespace Obtanix.DataAccess
{
    public static class ApplicationLoader
    {
        const byte ProgramServiceId = 7;
        const int ServlinkBlockSize = 256;
        const byte ProgrammingResource = 0x10; // XCP resource bit PGM

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate uint ComputeKeyFromSeedFunction(byte privilege, byte seedLength, byte[] seed, ref byte keyLength, byte[] key);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        static extern IntPtr GetProcAddress(IntPtr module, string procedureName);

        /// <summary>
        /// Programs an XCP device. The password is for libraries with password-based security, which none here offers.
        /// </summary>
        public static void LoadApplication(Xcp.Session session, string filePath, string securityDllPath, string password,
            ProgressDelegate progress, Action<Exception> finished)
        {
            byte[] file = File.ReadAllBytes(filePath);
            if (securityDllPath != null)
                UnlockProgramming(securityDllPath);
            var application = new byte[file.Length];
            progress(100, 0);
            int offset = 0;
            do
            {
                int count = Math.Min(session.Connection.MaximumBlockSize, file.Length - offset);
                Array.Copy(file, offset, application, offset, count);
                offset += count;
                progress(100, Percent(offset, file.Length));
            } while (offset < file.Length);
            session.Connection.Application = application;
            finished(null);
        }

        /// <summary>Programs a Servlink device; the replies come on the connection's synchronizing object.</summary>
        public static void LoadApplication(IConnection connection, string filePath, ISecurityPasswordProvider passwordProvider,
            ProgressDelegate progress, Action<Exception> finished)
        {
            byte[] file = File.ReadAllBytes(filePath);
            progress(100, 0);
            SendBlock(connection, file, 0, progress, finished);
        }

        static void SendBlock(IConnection connection, byte[] file, int offset, ProgressDelegate progress, Action<Exception> finished)
        {
            var block = new byte[Math.Min(ServlinkBlockSize, file.Length - offset)];
            Array.Copy(file, offset, block, 0, block.Length);
            connection.Send(new ProgramBlock((uint)offset, block, resultCode =>
            {
                if (resultCode != 0)
                {
                    finished(new IOException("The device refused the application at byte " + offset + " (result code " + resultCode + ")."));
                    return;
                }
                int next = offset + block.Length;
                progress(100, Percent(next, file.Length));
                if (next < file.Length)
                    SendBlock(connection, file, next, progress, finished);
                else
                    finished(null);
            }));
        }

        static int Percent(int done, int total)
        {
            return total == 0 ? 100 : (int)(done * 100L / total);
        }

        /// <summary>
        /// Loads the XCP seed &amp; key library (ASAM interface) and has it compute the key that unlocks programming
        /// from a seed of the device (which holds no secret to check the key with).
        /// </summary>
        static void UnlockProgramming(string securityDllPath)
        {
            IntPtr computeKey = IntPtr.Zero;
            try
            {
                IntPtr module = LoadLibrary(Path.GetFullPath(securityDllPath));
                if (module != IntPtr.Zero)
                    computeKey = GetProcAddress(module, "XCP_ComputeKeyFromSeed");
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // no Windows library loader on this machine
            }
            if (computeKey == IntPtr.Zero)
                throw new FileLoadException("The security library " + securityDllPath + " cannot be loaded here as an XCP seed & key library.", securityDllPath);

            byte[] seed = Guid.NewGuid().ToByteArray();
            var key = new byte[255];
            byte keyLength = (byte)key.Length;
            if (Marshal.GetDelegateForFunctionPointer<ComputeKeyFromSeedFunction>(computeKey)(ProgrammingResource, (byte)seed.Length, seed, ref keyLength, key) != 0)
                throw new UnauthorizedAccessException("The security library " + securityDllPath + " gives no key to unlock programming.");
        }

        /// <summary>One block of the application and the device's result code.</summary>
        sealed class ProgramBlock : IMessageExchange
        {
            readonly uint _offset;
            readonly byte[] _data;
            readonly Action<byte> _replied;

            public ProgramBlock(uint offset, byte[] data, Action<byte> replied)
            {
                _offset = offset;
                _data = data;
                _replied = replied;
            }

            public bool Aborted { get; private set; }

            public bool IsFinished { get; private set; }

            public bool IsLarge
            {
                get { return false; }
            }

            public void Abort()
            {
                Aborted = true;
            }

            public void WriteRequestTo(DataStream stream)
            {
                stream.WriteUInt8(ProgramServiceId);
                stream.WriteUInt32(_offset);
                stream.WriteUInt16((ushort)_data.Length);
                stream.WriteBytes(_data);
            }

            public void ReadReplyFrom(DataStream stream)
            {
                IsFinished = true;
                if (!Aborted)
                    _replied(stream.ReadUInt8());
            }
        }
    }
}
