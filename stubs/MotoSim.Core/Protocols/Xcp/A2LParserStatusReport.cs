// Stand-in for MotoSim.Protocols.Xcp.A2LParserStatusReport (progress of MotoSim's A2L parser).
namespace MotoSim.Protocols.Xcp
{
    public sealed class A2LParserStatusReport
    {
        /// <summary>Percentage of completion, out of 100.</summary>
        public double Progress { get; }

        public string Status { get; }

        /// <summary>True while the amount of work is not known yet.</summary>
        public bool IsIndeterminate { get; }

        public A2LParserStatusReport(double progress, string status, bool isIndeterminate)
        {
            Progress = progress;
            Status = status;
            IsIndeterminate = isIndeterminate;
        }
    }
}
