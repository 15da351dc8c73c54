// Stand-in for MotoSim.Core.XCP.MasterController.XCPDownloadResult (one variable written by MotoSim's XCP master).
namespace MotoSim.Core.XCP.MasterController
{
    public sealed class XCPDownloadResult
    {
        /// <summary>
        /// Why the write failed, or null.
        /// </summary>
        public string Error { get; }

        public XCPDownloadResult(string error)
        {
            Error = error;
        }
    }
}
