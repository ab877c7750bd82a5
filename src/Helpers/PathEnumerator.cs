using System;
using System.IO;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Well-known folders of the current user.
    /// </summary>
    public static class PathEnumerator
    {
        /// <summary>
        /// The user's Libraries folder, %AppData%\Microsoft\Windows\Libraries, where the
        /// .library-ms files live.
        /// </summary>
        public static string GetLibrariesDir()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(appData, "Microsoft", "Windows", "Libraries");
        }
    }
}
