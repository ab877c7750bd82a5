using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Reads the icon groups (RT_GROUP_ICON with their RT_ICON images) of an .exe or .dll loaded
    /// as a data file, and splits icons into their single images.
    ///
    /// Formats: a .ico file is ICONDIR (WORD reserved, WORD type = 1, WORD count) followed by
    /// count 16-byte ICONDIRENTRY records (BYTE width, height, colorCount, reserved; WORD planes,
    /// bitCount; DWORD bytesInRes, imageOffset) and the image data. A group resource is the same
    /// header with 14-byte GRPICONDIRENTRY records, whose last field is the WORD id of the RT_ICON
    /// resource holding the image instead of a file offset.
    /// </summary>
    public class IconExtractor : IDisposable
    {
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
        private static readonly IntPtr RT_ICON = (IntPtr)3;
        private static readonly IntPtr RT_GROUP_ICON = (IntPtr)14;

        private const int DIR_SIZE = 6;
        private const int GRP_ENTRY_SIZE = 14;
        private const int ICO_ENTRY_SIZE = 16;

        private delegate bool EnumResNameProc(IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EnumResourceNames(IntPtr hModule, IntPtr lpszType, EnumResNameProc lpEnumFunc, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindResource(IntPtr hModule, string lpName, IntPtr lpType);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);

        private IntPtr hModule;

        /// <summary>
        /// Group names in enumeration order, integer ids written as "#id" so FindResource takes
        /// both kinds.
        /// </summary>
        private readonly List<string> groupNames = new List<string>();

        /// <summary>
        /// Loads file as a data file and lists its icon groups; a file that cannot be loaded
        /// (missing, not a PE image) throws a Win32Exception.
        /// </summary>
        public IconExtractor(string file)
        {
            hModule = LoadLibraryEx(file, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            if (hModule == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            // Fails with ERROR_RESOURCE_TYPE_NOT_FOUND when there are no icons; the list then
            // stays empty.
            EnumResourceNames(hModule, RT_GROUP_ICON, EnumGroup, IntPtr.Zero);
        }

        private bool EnumGroup(IntPtr module, IntPtr type, IntPtr name, IntPtr param)
        {
            // IS_INTRESOURCE: integer ids have no bits above the low word.
            if (((ulong)name.ToInt64() >> 16) == 0)
            {
                groupNames.Add("#" + name.ToInt64());
            }
            else
            {
                groupNames.Add(Marshal.PtrToStringUni(name));
            }
            return true;
        }

        /// <summary>
        /// Number of icon groups (RT_GROUP_ICON resources) in the file.
        /// </summary>
        public int IconCount
        {
            get { return groupNames.Count; }
        }

        /// <summary>
        /// The icon group at index (in resource order) rebuilt as one multi-image .ico. A missing
        /// resource throws a Win32Exception, malformed group data a BadImageFormatException.
        /// </summary>
        public Icon GetIcon(int index)
        {
            if (index < 0 || index >= groupNames.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            byte[] group = GetResourceData(groupNames[index], RT_GROUP_ICON);
            if (group.Length < DIR_SIZE)
            {
                throw new BadImageFormatException("Icon group resource is too short.");
            }
            int count = BitConverter.ToUInt16(group, 4);
            if (group.Length < DIR_SIZE + count * GRP_ENTRY_SIZE)
            {
                throw new BadImageFormatException("Icon group resource is too short.");
            }

            byte[][] images = new byte[count][];
            for (int i = 0; i < count; i++)
            {
                int id = BitConverter.ToUInt16(group, DIR_SIZE + i * GRP_ENTRY_SIZE + 12);
                images[i] = GetResourceData("#" + id, RT_ICON);
            }

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write((ushort)0);
                writer.Write((ushort)1);
                writer.Write((ushort)count);
                int offset = DIR_SIZE + count * ICO_ENTRY_SIZE;
                for (int i = 0; i < count; i++)
                {
                    // Width through bitCount are the same 8 bytes in both entry kinds; the size
                    // is taken from the actual image resource.
                    writer.Write(group, DIR_SIZE + i * GRP_ENTRY_SIZE, 8);
                    writer.Write(images[i].Length);
                    writer.Write(offset);
                    offset += images[i].Length;
                }
                foreach (byte[] image in images)
                {
                    writer.Write(image);
                }
                writer.Flush();
                return new Icon(new MemoryStream(ms.ToArray()));
            }
        }

        /// <summary>
        /// One single-image Icon per image of icon, in directory order; null for a null icon.
        /// </summary>
        public static Icon[] SplitIcon(Icon icon)
        {
            if (icon == null)
            {
                return null;
            }

            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                icon.Save(ms);
                data = ms.ToArray();
            }

            int count = BitConverter.ToUInt16(data, 4);
            Icon[] icons = new Icon[count];
            for (int i = 0; i < count; i++)
            {
                int entry = DIR_SIZE + i * ICO_ENTRY_SIZE;
                int size = BitConverter.ToInt32(data, entry + 8);
                int offset = BitConverter.ToInt32(data, entry + 12);

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    writer.Write((ushort)0);
                    writer.Write((ushort)1);
                    writer.Write((ushort)1);
                    writer.Write(data, entry, 12);
                    writer.Write(DIR_SIZE + ICO_ENTRY_SIZE);
                    writer.Write(data, offset, size);
                    writer.Flush();
                    icons[i] = new Icon(new MemoryStream(ms.ToArray()));
                }
            }
            return icons;
        }

        /// <summary>
        /// Copies the bytes of one resource out of the module.
        /// </summary>
        private byte[] GetResourceData(string name, IntPtr type)
        {
            IntPtr hResInfo = FindResource(hModule, name, type);
            if (hResInfo == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            IntPtr hResData = LoadResource(hModule, hResInfo);
            if (hResData == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            IntPtr pData = LockResource(hResData);
            int size = (int)SizeofResource(hModule, hResInfo);
            if (pData == IntPtr.Zero || size == 0)
            {
                throw new Win32Exception();
            }

            byte[] bytes = new byte[size];
            Marshal.Copy(pData, bytes, 0, size);
            return bytes;
        }

        public void Dispose()
        {
            if (hModule != IntPtr.Zero)
            {
                FreeLibrary(hModule);
                hModule = IntPtr.Zero;
            }
        }
    }
}
