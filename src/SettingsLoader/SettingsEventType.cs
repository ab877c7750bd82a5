namespace SettingsLoader
{
    /// <summary>
    /// What happened to the settings file.
    /// </summary>
    public enum SettingsEventType
    {
        SettingsChanged,
        SettingsDeleted,
        SettingsRenamed
    }
}
