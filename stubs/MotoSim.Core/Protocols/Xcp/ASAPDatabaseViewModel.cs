// Stand-in for MotoSim.Protocols.Xcp.ASAPDatabaseViewModel (MotoSim's A2L database): reads an A2L file with A2LParser.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MotoSim.Protocols.Xcp
{
    public sealed class ASAPDatabaseViewModel
    {
        public string FilePath { get; }

        /// <summary>One device per A2L MODULE.</summary>
        public IEnumerable<ASAPDeviceViewModel> Devices { get; }

        private ASAPDatabaseViewModel(string filePath, IEnumerable<ASAPDeviceViewModel> devices)
        {
            FilePath = filePath;
            Devices = devices;
        }

        /// <summary>
        /// Reads an A2L file on a worker thread. Fails with FileNotFoundException, or FormatException naming the
        /// line, on a file it can't read.
        /// </summary>
        public static Task<ASAPDatabaseViewModel> LoadAsync(string filePath, IProgress<A2LParserStatusReport> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() => new ASAPDatabaseViewModel(filePath, A2LParser.Parse(filePath, progress, cancellationToken)), cancellationToken);
        }
    }
}
