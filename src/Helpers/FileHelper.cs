using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Summary description for FileHelper
    /// </summary>
    internal class FileHelper
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        // The redirection state saved by DisableFSRedirection for RevertFSRedirection.
        [ThreadStatic] private static IntPtr savedRedirection;

        public static string TrimExtension(string myfilename)
        {
            return Path.GetFileNameWithoutExtension(myfilename);
        }

        public static string TrimPath(string myfilename)
        {
            return Path.GetFileName(myfilename);
        }

        /// <summary>
        /// Turns off WOW64 file system redirection for the calling thread; each call should be
        /// paired with RevertFSRedirection.
        /// </summary>
        public static void DisableFSRedirection()
        {
            if (Application.Current.MainWindow != null)
            {
            // The field receives the saved redirection state that RevertFSRedirection restores.
            Wow64DisableWow64FsRedirection(ref savedRedirection);
        }
        }

        /// <summary>
        /// Restores redirection from the state that DisableFSRedirection saved.
        /// </summary>
        public static void RevertFSRedirection()
        {
            if (Application.Current.MainWindow != null)
            {
            Wow64RevertWow64FsRedirection(savedRedirection);
        }

    }
}
}
