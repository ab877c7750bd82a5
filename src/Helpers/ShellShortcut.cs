using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Reads a .lnk file through the shell's ShellLink COM object (IShellLinkW loaded through
    /// IPersistFile).
    /// </summary>
    public class ShellShortcut
    {
        private const int MAX_CHARS = 1024;
        private const int STGM_READ = 0x00000000;

        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        /// <summary>
        /// Methods must stay in the native vtable order of IShellLinkW.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
            void Resolve(IntPtr hwnd, uint fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string lpszFile, int nIconIndex, out IntPtr phiconLarge, IntPtr phiconSmall, uint nIcons);

        [DllImport("user32.dll")]
        private static extern int DestroyIcon(IntPtr hIcon);

        private readonly IShellLinkW link;

        /// <summary>
        /// Loads the shortcut read-only; a missing or malformed file throws a COMException.
        /// </summary>
        public ShellShortcut(string lnkPath)
        {
            link = (IShellLinkW)new ShellLink();
            ((IPersistFile)link).Load(lnkPath, STGM_READ);
        }

        /// <summary>
        /// The target file; empty for shortcuts to non-file shell items.
        /// </summary>
        public string Path
        {
            get
            {
                StringBuilder sb = new StringBuilder(MAX_CHARS);
                link.GetPath(sb, sb.Capacity, IntPtr.Zero, 0);
                return sb.ToString();
            }
        }

        public string WorkingDirectory
        {
            get
            {
                StringBuilder sb = new StringBuilder(MAX_CHARS);
                link.GetWorkingDirectory(sb, sb.Capacity);
                return sb.ToString();
            }
        }

        /// <summary>
        /// The file of the shortcut's icon location, environment variables expanded; empty when
        /// the shortcut sets none.
        /// </summary>
        public string IconPath
        {
            get
            {
                int index;
                return GetIconLocation(out index);
            }
        }

        /// <summary>
        /// The large icon at the shortcut's icon location, or null when there is none or it
        /// cannot be extracted. The caller owns (and disposes) the returned copy.
        /// </summary>
        public Icon Icon
        {
            get
            {
                int index;
                string iconPath = GetIconLocation(out index);
                if (iconPath.Length == 0)
                {
                    return null;
                }

                IntPtr hIcon;
                if (ExtractIconEx(iconPath, index, out hIcon, IntPtr.Zero, 1) == 0 || hIcon == IntPtr.Zero)
                {
                    return null;
                }

                // Clone copies the icon so the native handle can be destroyed at once.
                Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
                DestroyIcon(hIcon);
                return icon;
            }
        }

        private string GetIconLocation(out int index)
        {
            StringBuilder sb = new StringBuilder(MAX_CHARS);
            link.GetIconLocation(sb, sb.Capacity, out index);
            return Environment.ExpandEnvironmentVariables(sb.ToString());
        }
    }
}
