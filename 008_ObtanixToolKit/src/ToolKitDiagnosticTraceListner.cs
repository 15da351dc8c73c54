/*
 * Writes trace output through a StreamWriter. WriteLine prefixes each message with the local time
 * to the millisecond, while Write adds nothing, so text written just before a WriteLine lands
 * ahead of its time stamp.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Obtanix.ToolKit
{
    /// <summary>
    /// Writes traces to a stream (a log file), each line headed by its time.
    /// </summary>
    public class ToolKitDiagnosticTraceListner : TraceListener
    {
        readonly StreamWriter _writer;

        public ToolKitDiagnosticTraceListner(Stream stream)
        {
            _writer = new StreamWriter(stream);
        }

        public override void Write(string message)
        {
            _writer.Write(message);
        }

        public override void WriteLine(string message)
        {
            _writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }

        /// <summary>
        /// Output stays in the writer's buffer until Flush or Dispose.
        /// </summary>
        public override void Flush()
        {
            _writer.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _writer.Dispose();
            base.Dispose(disposing);
        }
    }
}
