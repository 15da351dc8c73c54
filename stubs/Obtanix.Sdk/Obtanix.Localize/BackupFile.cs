// Stands in for the Obtanix SDK (Obtanix.Localize): a copy of a file taken before it is changed, to put back if the
// change fails. The copy sits beside the file, with ".backup" added to its name.
using System.IO;

namespace Obtanix.Localize
{
    public class BackupFile
    {
        readonly string _filePath;

        public BackupFile(string filePath)
        {
            _filePath = filePath;
        }

        string BackupPath
        {
            get { return _filePath + ".backup"; }
        }

        public void Backup()
        {
            File.Copy(_filePath, BackupPath, true);
        }

        /// <summary>Puts the copy back in the file's place.</summary>
        public void Restore()
        {
            File.Copy(BackupPath, _filePath, true);
            File.Delete(BackupPath);
        }
    }
}
