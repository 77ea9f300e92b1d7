// Stand-in for the suite's TORLATIX.ValvaRia.Web.Core: names read from an uploaded project folder,
// "<project>" or "<project>@<new database name>".
using System.IO;

namespace TORLATIX.ValvaRia.Web.Core
{
    public static class UploadProjectHelper
    {
        private static string FolderName(string path) { return Path.GetFileName(path.Replace('\\', '/').TrimEnd('/')); }

        public static string ExtractProjectName(string path) { return FolderName(path).Split('@')[0]; }

        /// <summary>The database to merge into, when the folder names one; null otherwise.</summary>
        public static string ExtractNewDatabaseName(string path)
        {
            string[] parts = FolderName(path).Split('@');
            return parts.Length > 1 && parts[1].Length > 0 ? parts[1] : null;
        }

        public static string ExtractProjectPath(string path) { return Path.GetFullPath(path.Replace('\\', '/')); }
    }
}
