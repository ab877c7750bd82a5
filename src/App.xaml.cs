using System;
using System.Globalization;
using System.IO;
using System.Windows;

using RetroUISettings;
using RetroUIStart.Helpers;
using RetroUIStart.MetroAppCache;
using RetroUIStart.ViewModels;
using Thinix.Localization;

namespace RetroUIStart
{
    /// <summary>
    /// The start: settings, log, language and modern apps first, then the data of every list, then
    /// the window.
    /// </summary>
    public partial class App : Application
    {
        public static RetroUISettingsLoader Settings;
        public static Logger LogIt;
        public static LanguageLoader languages;
        public static MetroAppList MetroApps;
        public static RootViewModel rvm;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Settings = new RetroUISettingsLoader();
            LogIt = new Logger(Environment.ExpandEnvironmentVariables(@"%AppData%\Thinix\RetroUI\RetroUI.log"));
            languages = new LanguageLoader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"), CultureInfo.CurrentUICulture.Name);

            // The helpers read the list while it is filled, so it is set before Fill.
            MetroApps = new MetroAppList();
            if (Settings.IsShowMetroApps)
            {
                MetroApps.Fill();
            }

            rvm = new RootViewModel(languages.Name);
            MetroAppHelper.PrunePinnedMetroApps();

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
