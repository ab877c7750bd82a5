/*
 * Builds a new ObservableCollection on each call, holding the root path, such as C:\, of every
 * drive that reports ready.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace RetroUIStart.Helpers
{
    public static class GetLocalDrives
    {
        public static void UpdateDrives()
        {
        }

        public static ObservableCollection<string> LocalDrives()
        {
            ObservableCollection<string> drivesCol = new ObservableCollection<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready, such as an empty disc drive, are left out.
                if (drive.IsReady)
                {
                    drivesCol.Add(drive.RootDirectory.FullName);
                }
            }
            return drivesCol;
        }
    }
}
