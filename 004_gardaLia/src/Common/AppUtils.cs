using System;
using System.Diagnostics;
using System.IO;

namespace Common
{
    /// <summary>
    /// Folders of the program's data and a debug trace line.
    /// </summary>
    public static class AppUtils
    {
        public static string AppDataFolder => EnsureFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tordelor"));

        /// <summary>Ends with a separator: callers append the photo id directly.</summary>
        public static string ContactPhotoFolder => EnsureFolder(Path.Combine(AppDataFolder, "ContactPhotos")) + Path.DirectorySeparatorChar;

        public static void DebugOutput(string text)
        {
            Debug.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
        }

        private static string EnsureFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
