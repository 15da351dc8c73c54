/*
 * Loads AuxSettingsConversion.dll from the program's folder by reflection and creates each type
 * that implements ISettingsConversionLibrary2. The first one whose CanConvertFrom accepts the
 * input's specification converts the settings file in place. The specification is the file name
 * without its extension, so "X.settings" gives "X". The program then prints the conversion's
 * messages and every target setting, and returns 0. It returns 1 when no type accepts the
 * specification.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Obtanix.SettingsConversion;
using SettingsConversionHost;

namespace AuxSettingsConversionExample
{
    /// <summary>
    /// Does the host's part: finds the conversion library in AuxSettingsConversion.dll, and converts a settings
    /// file whose name is its specification (default: the Rev Dash file shipped beside the program).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // A first argument replaces the default file path, and any further arguments are
            // ignored.
            string path = args.Length > 0 ? args[0] : Path.Combine(folder, "AuxRTCDC_8P_8T_3ST_4S_003_244.settings");
            string specification = Path.GetFileNameWithoutExtension(path);

            Assembly library = Assembly.LoadFrom(Path.Combine(folder, "AuxSettingsConversion.dll"));
            foreach (Type type in library.GetTypes().Where(t => typeof(ISettingsConversionLibrary2).IsAssignableFrom(t)))
            {
                var conversion = (ISettingsConversionLibrary2)Activator.CreateInstance(type);
                if (!conversion.CanConvertFrom(specification))
                {
                    continue;
                }
                Console.WriteLine("{0} converts {1} to {2}", type.FullName, specification, conversion.Specification);
                // The file is read only after a matching library is found.
                SettingsFile settings = SettingsFile.Read(path);
                UserMessages messages = new UserMessages();
                // Convert changes the settings object itself, so the target settings printed below
                // are read from the same instance.
                conversion.Convert(specification, settings, messages);
                messages.Messages.ForEach(Console.WriteLine);
                Console.WriteLine("Converted settings:");
                foreach (string name in settings.TargetSettingNames)
                {
                    Console.WriteLine("{0}={1}", name, settings.Target(name));
                }
                // Returning here means later matching types are never tried.
                return 0;
            }
            Console.WriteLine("No conversion library converts from " + specification);
            return 1;
        }
    }
}
