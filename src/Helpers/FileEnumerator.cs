/*
 * Static helpers list the folders, files, internet shortcuts and shell shortcuts lying directly
 * inside one folder, without descending into subfolders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Summary description for FileEnumerator
    /// </summary>
    internal class FileEnumerator
    {
        public static IList<string> GetFolders(string rootPath)
        {
            // Nothing is caught, so a missing or unreadable folder throws to the caller.
            return Directory.GetDirectories(rootPath);
        }
        
        /// <summary>
        /// Gets the file list.
        /// </summary>
        /// <param name="rootPath">The root path.</param>
        /// <returns></returns>
        public static IList<string> GetFiles(string rootPath)
        {
            try
            {
                return Directory.GetFiles(rootPath);
            }
            catch (IOException)
            {
                // Only IOException, which includes a missing folder, yields an empty list; access
                // errors still throw.
                return new string[] { };
            }
        }

        public static IEnumerable<string> GetFavorites(string rootPath)
        {
            // Directory.GetFiles runs as soon as the method is called, while the filter is
            // deferred; the extension test is case-sensitive, so ".URL" files are skipped.
            return
               (from f in Directory.GetFiles(rootPath)
                let info = new FileInfo(f)
                where (info.Extension == ".url")
                select f);
        }

        public static IEnumerable<string> GetShortcuts(string rootPath)
        {
            return
                (from f in Directory.GetFiles(rootPath)
                 let info = new FileInfo(f)
                 where (info.Extension == ".lnk")
                 select f);
        }
    }
}
