using System;

namespace Obtanix.ToolKit
{
    public class ApplicationProperties
    {
        public static readonly ApplicationProperties Singleton = new ApplicationProperties();

        /// <summary>
        /// The folder data log files are written to; the user's documents folder until set.
        /// </summary>
        public string DataLogFileDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
