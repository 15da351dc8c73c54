using System;
using System.IO;
using Obtanix.Automation;

namespace AutomationExample
{
    /// <summary>
    /// 003: edits a settings file offline against a SID (default: the shipped Genset.sid): opens the settings file
    /// (arguments: [settings file [SID file]]; a new one made from the SID when the file does not exist), sets a value,
    /// an array and a lookup table, saves it, opens it again and prints what it would merge into a programming file.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string settingsFile = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "Genset.wset");
            string sidFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Genset.sid");
            if (!File.Exists(settingsFile))
            {
                using (Settings created = Tasks.CreateSettings("Genset Controller 2.1", Path.GetDirectoryName(Path.GetFullPath(sidFile))))
                    created.SaveToFile(settingsFile);
                Console.WriteLine("Created " + settingsFile + " from the SID");
            }

            using (Settings settings = Tasks.OpenSettings(settingsFile, sidFile))
            {
                settings.SetValue("SpeedSetpoint", (ushort)1500);
                settings.Set1DArrayValues("PidGains", new short[] { 120, 15, -3 });
                settings.Set2DLookupTableValue("FuelLimit", new ushort[] { 800, 1500, 2200 }, 0, new float[] { 40f, 72.5f, 100f }, 0);
                try
                {
                    settings.SetValue("SpeedSetpoint", (ushort)4000);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Refused: " + e.Message);
                }
                settings.SaveToFile(settingsFile);
                Console.WriteLine("Saved " + settingsFile);
            }

            using (Settings reopened = Tasks.OpenSettings(settingsFile, sidFile))
            {
                Console.WriteLine("Read back (address: device bytes):");
                var pairs = reopened.GetMergeEnumerator(address => "Genset Controller 2.1");
                while (pairs.MoveNext())
                    Console.WriteLine("  {0,4}: {1}", pairs.Current.Address, BitConverter.ToString(pairs.Current.Value));
            }
            return 0;
        }
    }
}
