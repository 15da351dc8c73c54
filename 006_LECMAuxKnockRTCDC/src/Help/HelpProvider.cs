using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace LECMAuxKnockRTCDC.Help
{
    /// <summary>
    /// Opens the program's help file, which is installed beside the executable.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// The help file: the executable's name with the ".chm" extension, in the executable's folder.
        /// </summary>
        public static string HelpFile
        {
            get { return Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".chm"); }
        }

        /// <summary>
        /// True when the help file is present beside the executable.
        /// </summary>
        public static bool HelpIsAvailable
        {
            get { return File.Exists(HelpFile); }
        }

        /// <summary>
        /// Opens the help file with the program the system associates with it.
        /// </summary>
        public static void OpenHelp()
        {
            Process.Start(new ProcessStartInfo(HelpFile) { UseShellExecute = true });
        }
    }
}
