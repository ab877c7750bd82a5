/*
 * Loads one flag that says whether enforcement is on, preferring the per-user Enforce.ini and
 * otherwise using the machine-wide one, and reloads it when the file changes.
 */
using System;

namespace SettingsLoader
{
    public class EnforceSettingsLoader : AbstractSettingsLoader
    {
        public EnforceSettingsLoader()
        {
            appPath = Environment.ExpandEnvironmentVariables(@"%AppData%\Thinix\RetroUI\Enforce.ini");
            progPath = Environment.ExpandEnvironmentVariables(@"%ProgramData%\Thinix\RetroUI\Enforce.ini");
            // Both paths must be set before Initialize, which chooses between them.
            Initialize();
            LoadSettings();
        }
        protected override void LoadSettings()
        {
            // Any stored value other than exactly "1" reads as false.
            IsEnforceEnabled = IniReadValue("Enforce", "ENFORCE_ENABLED", "1") == "1";
        }

        public bool IsEnforceEnabled { get; set; }
    }
}
