// Stand-in for MotoSim.Core.XCP.XCPSecurityDll (MotoSim's wrapper of an XCP seed & key library). It wraps the file it
// is given and reads it through the ASAM seed & key interface (XCP_GetAvailablePrivileges, XCP_ComputeKeyFromSeed).
// A file that does not exist fails with FileNotFoundException; one that can't be loaded as such a library (e.g. any
// library on a machine without Windows) offers nothing, so an access that needs a key fails. MotoSim's password-based
// security is not known: no library offers it here.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MotoSim.Core.XCP
{
    public sealed class XCPSecurityDll
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GetAvailablePrivilegesFunction(out byte privileges);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint ComputeKeyFromSeedFunction(byte privilege, byte seedLength, byte[] seed, ref byte keyLength, byte[] key);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procedureName);

        // XCP resource bits (GET_SEED/UNLOCK).
        internal const byte CalPag = 0x01, Daq = 0x04, Stim = 0x08, Pgm = 0x10;

        private readonly ComputeKeyFromSeedFunction mComputeKeyFromSeed;
        private readonly byte mPrivileges;

        public FileInfo SecurityFileInfo { get; }

        public bool SupportsPasswordBasedSecurity => false;

        public bool SupportsSeedKeySecurity => mComputeKeyFromSeed != null;

        public bool SupportsCalPag => (mPrivileges & CalPag) != 0;

        public bool SupportsDaq => (mPrivileges & Daq) != 0;

        public bool SupportsPgm => (mPrivileges & Pgm) != 0;

        public bool SupportsStim => (mPrivileges & Stim) != 0;

        public int MaxPasswordSize => 0;

        /// <summary>
        /// The resources (XCP resource bits) the library computes keys for.
        /// </summary>
        internal byte Privileges => SupportsSeedKeySecurity ? mPrivileges : (byte)0;

        public XCPSecurityDll(FileInfo securityFileInfo)
        {
            SecurityFileInfo = securityFileInfo;
            if (!securityFileInfo.Exists)
            {
                throw new FileNotFoundException($"Security library '{securityFileInfo.FullName}' does not exist.", securityFileInfo.FullName);
            }
            IntPtr module;
            try
            {
                module = LoadLibrary(securityFileInfo.FullName);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return;
            }
            if (module == IntPtr.Zero)
            {
                return;
            }

            IntPtr privileges = GetProcAddress(module, "XCP_GetAvailablePrivileges");
            if (privileges != IntPtr.Zero && Marshal.GetDelegateForFunctionPointer<GetAvailablePrivilegesFunction>(privileges)(out byte available) == 0)
            {
                mPrivileges = available;
            }
            IntPtr computeKey = GetProcAddress(module, "XCP_ComputeKeyFromSeed");
            if (computeKey != IntPtr.Zero)
            {
                mComputeKeyFromSeed = Marshal.GetDelegateForFunctionPointer<ComputeKeyFromSeedFunction>(computeKey);
            }
        }

        /// <summary>
        /// Computes the key that unlocks a resource from the device's seed; false when the library can't.
        /// </summary>
        internal bool TryComputeKey(byte privilege, byte[] seed, out byte[] key)
        {
            key = null;
            if (mComputeKeyFromSeed == null)
            {
                return false;
            }
            byte[] buffer = new byte[255];
            byte keyLength = (byte)buffer.Length;
            if (mComputeKeyFromSeed(privilege, (byte)seed.Length, seed, ref keyLength, buffer) != 0)
            {
                return false;
            }
            key = new byte[keyLength];
            Array.Copy(buffer, key, keyLength);
            return true;
        }
    }
}
