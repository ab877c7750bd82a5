/*
 * Static path helpers for the folder views: existence checks for folders and drives, detecting
 * .lnk shortcuts and resolving them to their target path, and removing the last
 * backslash-separated segment from a path.
 */
using System;
using System.IO;
using RetroUIStart.Helpers;

namespace RetroUIStart.Models
{

    public static class FolderPlaneUtils
    {

        public static bool IsFolder(string path)
        {
            return Directory.Exists(path);
        }

        public static bool IsDrive(string path)
        {
            var b = false;
            foreach (string driveName in Directory.GetLogicalDrives())
            {
                // This is a substring test, so a path "C:" matches the drive name "C:\".
                if (driveName.Contains(path))
                {
                    b = true;
                }
            }
            return b;
        }

        public static bool IsLink(string path)
        {
            var ext = Path.GetExtension(path);
            if (ext != null)
            {
                ext = ext.ToLower();
                return ext == ".lnk";
            }
            return false;
        }

        public static string ResolveShortCut(string path)
        {
            if (IsLink(path))
            {
                var shortcut = new ShellShortcut(path);
                return shortcut.Path;
            }
            return path;
        }

        public static string FolderUp(string path)
        {
            var subs = path.Split('\\');

            if (subs.Length <= 1)
            {
                return path;
            }
            // For "C:\a\bc" the last segment "bc" has length 2, so the cut starts at 7 - (2 + 2) +
            // 1 = 4, leaving "C:\a".
            return path.Remove(path.Length - (2 + subs[subs.Length - 1].Length) + 1);
        }
    }
}
