using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// http://msdn.microsoft.com /en-us/library /windows/desktop/bb762179%28v=vs.85%29.aspx 
    /// SHGetFileInfo! This function interacts with the shell to extract associated icons for file types. 
    /// It does so by interrogating the file types registered with the shell.
    /// </summary>
    public class GetIconShell
    {
        /// <summary>
        /// Layout and string sizes must match the native SHFILEINFO structure for SHGetFileInfo to
        /// fill it correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;

            /// <summary>
            /// 260 characters is the classic maximum path length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        class Win32
        {
            public const uint SHGFI_ICON = 0x100;
            public const uint SHGFI_LARGEICON = 0x0; // 'Large icon
            public const uint SHGFI_SMALLICON = 0x1; // 'Small icon

            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SHGetFileInfo(string pszPath,
                                                      uint dwFileAttributes,
                                                      ref SHFILEINFO psfi,
                                                      uint cbSizeFileInfo,
                                                      uint uFlags);

            [DllImport("User32.dll")]
            public static extern int DestroyIcon(IntPtr hIcon);
        }

        /// <summary>
        /// Returns a copy of the shell's small icon; the native handle is destroyed right after
        /// copying, so the caller owns only the copy. Returns null when the shell gives no icon.
        /// </summary>
        public static Icon GetSmallIcon(string fileName)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            Win32.SHGetFileInfo(fileName, 0, ref shinfo,
              (uint)Marshal.SizeOf(shinfo),
              Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);

            // No icon handle from the shell gives no icon, since FromHandle throws on an empty one.
            if (shinfo.hIcon == IntPtr.Zero)
                return null;

            // Clone copies the icon so DestroyIcon can release the shell handle without
            // invalidating the returned object.
            Icon icon16 = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
            Win32.DestroyIcon(shinfo.hIcon);
            return icon16;
        }

        /// <summary>
        /// Large-icon variant; a failure to build the icon returns null instead of throwing.
        /// </summary>
        public static Icon GetLargeIcon(string fileName)
        {
                SHFILEINFO shinfo = new SHFILEINFO();
                Win32.SHGetFileInfo(fileName, 0, ref shinfo,
                  (uint)Marshal.SizeOf(shinfo),
                  Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);
                try
                {
                    Icon icon32 = (Icon)Icon.FromHandle(shinfo.hIcon).Clone();
                    Win32.DestroyIcon(shinfo.hIcon);
                    return icon32;
                }
                catch
                {
                    return null;
                }
        }
    }
}
