using System;

namespace SettingsLoader
{
    /// <summary>
    /// Event data for a change, deletion or rename of the settings file.
    /// </summary>
    public class SettingsEventArgs : EventArgs
    {

        #region Properties

        /// <summary>
        /// This represents the type of event that was triggered.
        /// </summary>
        public SettingsEventType EventType { get; private set; }

        /// <summary>
        /// This represents the old path of an event. (Only used for renaming events)
        /// </summary>
        public string OldPath { get; private set; }

        /// <summary>
        /// This represents the new path of an event. (Only used for renaming events)
        /// </summary>
        public string NewPath { get; private set; }

        /// <summary>
        /// This represents the time stamp for this event.
        /// </summary>
        public DateTime TimeStamp { get; private set; }

        #endregion // Properties

        /// <summary>
        /// Use this constructor under all normal circumstances. (This one is the one called by AbstractSettingsLoader)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="time"></param>
        public SettingsEventArgs(SettingsEventType type, DateTime time)
        {
            // OldPath and NewPath stay null with this constructor.
            EventType = type;
            TimeStamp = time;
        }

        /// <summary>
        /// Use this constructor only for renaming events. This one will need defined old and new paths.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <param name="oPath"></param>
        /// <param name="nPath"></param>
        public SettingsEventArgs(SettingsEventType type, DateTime time, string oPath, string nPath)
        {
            // For renames, oPath is the file's previous full path and nPath the new one, which the
            // loader adopts as its current path.
            EventType = type;
            TimeStamp = time;
            OldPath = oPath;
            NewPath = nPath;
        }
    }
}
