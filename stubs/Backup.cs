// Stand-in for the suite's ValvaRia.Backup library: copies a database file or folder aside.
using System;
using System.IO;

namespace ValvaRia.Backup
{
    public static class BackupDatabase
    {
        /// <summary>
        /// Copies the file or folder to "&lt;name&gt;.&lt;program&gt;.&lt;time&gt;.bak" in the destination folder
        /// (null: beside it); returns the copy's path, or null with the reason in message.
        /// </summary>
        public static string MakeBackup(string source, out string message, string destinationFolder, string program)
        {
            message = null;
            try
            {
                source = source.Replace('\\', '/').TrimEnd('/');
                string backup = Path.Combine(destinationFolder ?? Path.GetDirectoryName(source), $"{Path.GetFileName(source)}.{program}.{DateTime.Now:yyyyMMdd_HHmmss_fff}.bak");
                if (File.Exists(source))
                    File.Copy(source, backup);
                else if (Directory.Exists(source))
                    CopyFolder(source, backup);
                else
                {
                    message = $"Source '{source}' not found.";
                    return null;
                }
                return backup;
            }
            catch (Exception e)
            {
                message = e.Message;
                return null;
            }
        }

        private static void CopyFolder(string source, string destination)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source)) File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(source)) CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)));
        }

        public static bool IsBackupOk(string backup) { return !string.IsNullOrEmpty(backup) && (File.Exists(backup) || Directory.Exists(backup)); }
    }
}
