/*
 * A panel of session and power actions. Each click handler forwards directly to a matching
 * ShutdownOptions method, with no confirmation step here. UpdateText fills the six labels from the
 * current language table.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using RetroUIStart.Helpers;
using Thinix.Localization;

namespace RetroUIStart.Views
{
    public partial class ShutdownView : WrapPanel
    {
        
        public ShutdownView()
        {
            InitializeComponent();
        }

        private void act_Lock(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.LockMyWorkStation();
        }

        private void act_Disconnect(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.DisconnectTS();
        }

        private void act_Sleep(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.Sleep();
        }

        private void act_LogOff(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.LogOff();
        }

        private void act_Restart(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.Reboot();
        }

        private void act_Shutdown(object sender, RoutedEventArgs e)
        {
            ShutdownOptions.Shutdown();
        }

        /// <summary>
        /// The labels are assigned once rather than bound, so this must be called again after the
        /// current language changes. Each label's text is looked up by an uppercase key in
        /// App.languages.CurrentLanguage.
        /// </summary>
        public void UpdateText()
        {
            lblDisconnect.Text = App.languages.CurrentLanguage["DISCONNECT"];
            lblLock.Text = App.languages.CurrentLanguage["LOCK"];
            lblLogOff.Text = App.languages.CurrentLanguage["LOGOFF"];
            lblRestart.Text = App.languages.CurrentLanguage["RESTART"];
            lblShutdown.Text = App.languages.CurrentLanguage["SHUTDOWN"];
            lblSleep.Text = App.languages.CurrentLanguage["SLEEP"];

        }
    }
}
