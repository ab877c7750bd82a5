using System;

using SettingsLoader;

namespace RetroUISettings
{
    /// <summary>
    /// Reads the start screen options from Settings.ini under the per-user or machine-wide folder.
    /// </summary>
    public class RetroUISettingsLoader : AbstractSettingsLoader
    {
        public RetroUISettingsLoader()
        {
            appPath = Environment.ExpandEnvironmentVariables(@"%AppData%\Thinix\RetroUI\Settings.ini");
            progPath = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Thinix\RetroUI\Settings.ini");
            // Paths must be set before Initialize, which chooses the file and starts watching.
            Initialize();
            LoadSettings();
        }

        protected override void LoadSettings()
        {
            // Anything but "1" counts as off; a missing or empty key takes the default given here.
            IsLocked = IniReadValue("RetroUI", "LOCKED", "0") == "1";
            IsLogging = IniReadValue("RetroUI", "LOGGING", "0") == "1";
            IsShowMetroApps = IniReadValue("RetroUI", "SHOW_METRO_APPS", "1") == "1";
        }

        /// <summary>
        /// When on, pins and edit mode cannot be changed.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// When on, failures are written to App.LogIt.
        /// </summary>
        public bool IsLogging { get; set; }

        /// <summary>
        /// When on, installed modern apps are listed with the programs.
        /// </summary>
        public bool IsShowMetroApps { get; set; }
    }
}
