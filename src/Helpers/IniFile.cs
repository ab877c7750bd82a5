using System.Runtime.InteropServices;
using System.Text;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Reads values from an INI file such as a .url internet shortcut.
    /// </summary>
    public class IniFile
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value of key in section; an empty string when the file, section or key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            StringBuilder temp = new StringBuilder(2048);
            GetPrivateProfileString(section, key, "", temp, temp.Capacity, path);
            return temp.ToString();
        }
    }
}
