using System;
using System.Collections.Generic;
using System.Windows.Media;

using RetroUIStart.Helpers;

namespace RetroUIStart.MetroAppCache
{
    /// <summary>
    /// One installed modern app as the programs lists show it.
    /// </summary>
    public class MetroApp
    {
        public string Name { get; set; }

        /// <summary>
        /// "metroID:" followed by the app user model ID, the form AppLauncher launches.
        /// </summary>
        public string Path { get; set; }

        public string IconPath { get; set; }

        public ImageSource ISource { get; set; }

        public SolidColorBrush BkgrndColor { get; set; }
    }

    /// <summary>
    /// The installed modern apps, read once at startup.
    /// </summary>
    public class MetroAppList
    {
        public List<MetroApp> MetroApps { get; } = new List<MetroApp>();

        /// <summary>
        /// Adds one entry per app id found in the registry. The helpers consult App.MetroApps
        /// first, so it must already point at this list.
        /// </summary>
        public void Fill()
        {
            MetroAppHelper.UpdateAppsFound();
            // Stays null when the registry holds no modern app classes at all.
            if (MetroAppHelper.AppsFound == null)
            {
                return;
            }

            foreach (var id in MetroAppHelper.AppsFound.Keys)
            {
                try
                {
                    var name = MetroAppHelper.GetMetroAppName(id);
                    if (name == null)
                    {
                        continue;
                    }
                    var iconPath = MetroAppHelper.GetMetroAppPicturePath(id);
                    MetroApps.Add(new MetroApp
                    {
                        Name = name,
                        Path = "metroID:" + id,
                        IconPath = iconPath,
                        ISource = IconHelper.GetIcon(iconPath, 32),
                        BkgrndColor = MetroAppHelper.GetMetroAppColor(id)
                    });
                }
                catch (Exception)
                {
                    // An app whose manifest cannot be read is left out.
                    if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Skipped: " + id, DateTime.Now.ToString("hh:mm:ss.ff tt"));
                }
            }
        }
    }
}
