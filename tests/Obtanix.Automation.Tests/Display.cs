using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

// Mono's WinForms sets up its X connection once per process; test classes starting it at the same time crash it.
// (Nor does it bear two application domains using it at once: a test makes a domain of its own.)
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obtanix.Automation.Tests
{
    /// <summary>
    /// Settings shows a tray icon and networks dispatch on a hidden form, which need an X display under Mono: without
    /// DISPLAY a virtual one (Xvfb) is started for the test run.
    /// </summary>
    static class Display
    {
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static readonly object Lock = new object();
        static bool _checked;

        /// <summary>Called by each test class before it uses WinForms; the first call starts the display if needed.</summary>
        public static void Ensure()
        {
            lock (Lock)
            {
                if (_checked || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) || Environment.OSVersion.Platform != PlatformID.Unix)
                    return;
                _checked = true;
                // Xvfb writes its display number when ready; the shell ends it once this process is gone.
                string script = "Xvfb -displayfd 1 -nolisten tcp & x=$!; while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x";
                var xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"" + script + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // Set where the X library reads it, not only in the runtime's copy of the environment.
                setenv("DISPLAY", ":" + xvfb.StandardOutput.ReadLine(), 1);
            }
        }
    }
}
