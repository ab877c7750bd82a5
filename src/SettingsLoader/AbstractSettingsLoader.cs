/*
 * Keeps one settings INI file chosen, watched and readable, with keys read and written through the
 * Windows profile-string functions. Initialize uses the per-user path if that file exists;
 * otherwise it uses the machine-wide path, creating an empty file there if none exists. It then
 * points one watcher at the chosen file and a second at the per-user file's name. A change to the
 * watched file calls the subclass's LoadSettings and then raises SettingsFileChanged. When the
 * per-user file is created, ForceAppData moves everything onto it and settings reload. Subclasses
 * must set appPath and progPath before calling Initialize.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SettingsLoader
{
    public abstract class AbstractSettingsLoader
    {
        public delegate void SettingsEvent(object owner, SettingsEventArgs e);

        #region Properties

        /// <summary>
        /// The file that every INI read and write uses; Initialize, ForceAppData and the rename
        /// handler reassign it.
        /// </summary>
        private string path;

        public string DirPath {
            // Everything before the last backslash, e.g. C:\a\b\x.ini gives C:\a\b; a path without
            // a backslash makes Substring throw.
            get { return path.Substring(0, path.LastIndexOf("\\")); }
        }

        public string FilePath {
            get { return path; }
        }

        /// <summary>
        /// Preferred per-user location; also the name the transition watcher waits for.
        /// </summary>
        protected string appPath;
        protected string progPath;

        #endregion // Properties

        #region Imports

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        #endregion // Imports

        #region FSWatcher

        /// <summary>
        /// fsWatcher follows the active file; transition only reports creation of the per-user
        /// file.
        /// </summary>
        protected FileSystemWatcher fsWatcher = new FileSystemWatcher();
        protected FileSystemWatcher transition = new FileSystemWatcher();

        protected abstract void LoadSettings();

        protected void Initialize()
        {
            path = appPath;
            if (!File.Exists(path))
            {
                path = progPath;
                if (!File.Exists(path))
                {
                    // An empty file is created at the machine-wide path so that later reads,
                    // writes and the watcher have an existing target.
                    var fileInfo = new FileInfo(path);
                    var dirInfo = fileInfo.Directory;
                    if (dirInfo != null)
                    {
                        if (!dirInfo.Exists)
                            dirInfo.Create();
                    }

                    fileInfo.Create().Close();
                }
            }

            // The per-user directory is created even while the machine-wide file is in use,
            // because the transition watcher's Path must name an existing directory.
            if (!Directory.Exists(appPath.Substring(0, appPath.LastIndexOf("\\"))))
            {
                var fileInfo = new FileInfo(appPath);
                var dirInfo = fileInfo.Directory;
                if (dirInfo != null)
                {
                    if (!dirInfo.Exists)
                        dirInfo.Create();
                }
            }

            fsWatcher.Path = DirPath;
            // The filter is just the file name, so only that file in DirPath raises events.
            fsWatcher.Filter = path.Substring(path.LastIndexOf("\\") + 1);
            fsWatcher.IncludeSubdirectories = false;
            fsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.LastWrite | NotifyFilters.CreationTime;

            fsWatcher.Changed += fsWatcher_Changed;
            fsWatcher.Deleted += fsWatcher_Deleted;
            fsWatcher.Renamed += fsWatcher_Renamed;

            transition.Path = appPath.Substring(0, appPath.LastIndexOf("\\"));
            transition.Filter = appPath.Substring(appPath.LastIndexOf("\\") + 1);
            transition.IncludeSubdirectories = false;
            transition.Created += transition_Created;

            // Watchers start only after their handlers are attached and their paths are set.
            fsWatcher.EnableRaisingEvents = true;
            transition.EnableRaisingEvents = true;
        }

        public void DisableWatchers()
        {
            // Changes made while the watchers are disabled raise no events, and those events are
            // not delivered later.
            fsWatcher.EnableRaisingEvents = false;
            transition.EnableRaisingEvents = false;
        }

        public void EnableWatchers()
        {
            fsWatcher.EnableRaisingEvents = true;
            transition.EnableRaisingEvents = true;
        }

        private void transition_Created(object sender, FileSystemEventArgs e)
        {
            // The path is switched first so that LoadSettings reads the new per-user file.
            ForceAppData();
            LoadSettings();
        }

        public void ForceAppData()
        {
            path = appPath;
            if (!File.Exists(path))
            {
                var fileInfo = new FileInfo(path);
                var dirInfo = fileInfo.Directory;
                if (dirInfo != null)
                {
                    if (!dirInfo.Exists)
                        dirInfo.Create();
                }

                // A missing file is created empty; any key then read is filled in from its default
                // by IniReadValue.
                fileInfo.Create().Close();
            }

            // Retargets the main watcher onto the per-user file; the transition watcher stays on
            // and keeps its original path.
            fsWatcher.Path = DirPath;
            fsWatcher.Filter = path.Substring(path.LastIndexOf("\\") + 1);

        }

        #endregion // FSWatcher

        #region Settings Loader Events

        #region Deleted

        public event SettingsEvent SettingsFileDeleted;

        public void OnSettingsFileDeleted(SettingsEventArgs e)
        {
            if (SettingsFileDeleted != null)
                SettingsFileDeleted(this, e);
        }

        #endregion // Deleted

        #region Renamed

        public event SettingsEvent SettingsFileRenamed;

        public void OnSettingsFileRenamed(SettingsEventArgs e)
        {
            if (SettingsFileRenamed != null)
                SettingsFileRenamed(this, e);
        }

        #endregion // Renamed

        #region Changed

        public event SettingsEvent SettingsFileChanged;

        public void OnSettingsFileChanged(SettingsEventArgs e)
        {
            if (SettingsFileChanged != null)
                SettingsFileChanged(this, e);
        }

        #endregion // Changed

        #endregion // Settings Loader Events

        #region Settings Watcher Events

        protected void fsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // Later reads and writes go to the file under its new name.
            path = e.FullPath;
            OnSettingsFileRenamed(new SettingsEventArgs(SettingsEventType.SettingsRenamed, DateTime.Now, e.OldFullPath, e.FullPath));
        }

        protected void fsWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // The path is left unchanged, so later reads and writes still target the deleted name.
            OnSettingsFileDeleted(new SettingsEventArgs(SettingsEventType.SettingsDeleted, DateTime.Now));
        }

        protected void fsWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Settings reload before the event, so handlers see the new values.
            LoadSettings();
            OnSettingsFileChanged(new SettingsEventArgs(SettingsEventType.SettingsChanged, DateTime.Now));
        }

        #endregion // Settings Watcher Events

        #region INI Logic

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        public string IniReadValue(string Section, string Key, string defaultValue)
        {
            var temp = new StringBuilder(255);
            // An empty default makes a missing key and an empty value look the same.
            GetPrivateProfileString(Section, Key, "", temp, 255, path);

            // For example, if ENFORCE_ENABLED is absent, "1" is written to the file and returned,
            // so the key exists from then on.
            if (string.IsNullOrEmpty(temp.ToString()))
            {
                IniWriteValue(Section, Key, defaultValue);
                return defaultValue;
            }
            else
            {
                return temp.ToString();
            }
        }

        #endregion // INI Logic
    }
}
