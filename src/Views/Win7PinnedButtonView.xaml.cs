/*
 * A Start-menu pinned entry that takes its launch target, visibility and icon background from its
 * data context through two-way bindings. Clicking Open or Open file location launches the target
 * or its folder, then hides the owning MainWindow. The context menu edits the shared pinned list
 * and edit mode through App.rvm, and App.Settings.IsLocked hides those editing entries. Menu
 * headers are filled from App.languages each time the menu opens.
 */
using RetroUIStart.Helpers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for Win7PinnedButtonView.xaml
    /// </summary>
    public partial class Win7PinnedButtonView : Border
    {
        public static DependencyProperty ActionProperty = DependencyProperty.Register("Action", typeof(string), typeof(Win7PinnedButtonView));
        public static DependencyProperty ModeVisibilityProperty = DependencyProperty.Register("ModeVisibility", typeof(Visibility), typeof(Win7PinnedButtonView));
        public static DependencyProperty IconBGProperty = DependencyProperty.Register("IconBG", typeof(SolidColorBrush), typeof(Win7PinnedButtonView));

        public Win7PinnedButtonView()
        {
            InitializeComponent();

            // Each binding has no Source, so it reads and writes the same-named property on the
            // DataContext; an edit to Action, ModeVisibility or IconBG on this control flows back
            // to that object.
            Binding mybinding = new Binding("Action");
            mybinding.Mode = BindingMode.TwoWay;
            SetBinding(Win7PinnedButtonView.ActionProperty, mybinding);

            Binding myvisibinding = new Binding("ModeVisibility");
            myvisibinding.Mode = BindingMode.TwoWay;
            SetBinding(Win7PinnedButtonView.ModeVisibilityProperty, myvisibinding);

            Binding myiconbinding = new Binding("IconBG");
            myiconbinding.Mode = BindingMode.TwoWay;
            SetBinding(Win7PinnedButtonView.IconBGProperty, myiconbinding);
        }

        public string Action
        {
            get { return (string)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public Visibility ModeVisibility
        {
            get { return (Visibility)GetValue(ModeVisibilityProperty); }
            set { SetValue(ModeVisibilityProperty, value); }
        }

        public SolidColorBrush IconBG
        {
            get { return (SolidColorBrush)GetValue(IconBGProperty); }
            set { SetValue(IconBGProperty, value); }
        }

        private void click_Open(object sender, RoutedEventArgs e)
        {
            // Launches only an existing file or folder, or a target with the "metroID:" prefix;
            // any other Action skips the launch, but the window still hides.
            if (File.Exists(Action) || Directory.Exists(Action) || Action.StartsWith("metroID:"))
            {
                AppLauncher.LaunchApp(Action);
            }

            // GetWindow returns null when the control is not hosted in a window; the null check
            // covers that, and the cast throws only if the host is some other Window type.
            MainWindow w = (MainWindow)(Window.GetWindow(this));
            if (w != null)
            {
                w.HideMe();
            }
        }

        private void click_ofl(object sender, RoutedEventArgs e)
        {
            // Uses the parent folder of Action, so "C:\Apps\tool.exe" opens "C:\Apps" if that
            // folder exists.
            if (File.Exists(Path.GetDirectoryName(Action)) || Directory.Exists(Path.GetDirectoryName(Action)))
            {
                AppLauncher.LaunchApp(Path.GetDirectoryName(Action));
            }
            else
            if (Action.StartsWith("metroID:"))
            {
                // Entries with the "metroID:" prefix have no folder on disk, so Explorer is opened
                // at a fixed shell location instead.
                System.Diagnostics.Process.Start("explorer", " shell:::{4234d49b-0245-4df3-b780-3893943456e1}");
            }

            MainWindow w = (MainWindow)(Window.GetWindow(this));
            if (w != null)
            {
                w.HideMe();
            }
        }

        private void click_Unpin(object sender, RoutedEventArgs e)
        {
            // Removal goes through the shared view model by Action, so whichever button holds the
            // target is dropped from the pinned list.
            App.rvm.RemovePinnedButton(Action);
        }

        private void mi_eem(object sender, RoutedEventArgs e)
        {
            if (!App.Settings.IsLocked)
            {
                App.rvm.SetEditMode();
            }
        }

        private void mi_dem(object sender, RoutedEventArgs e)
        {
            if (!App.Settings.IsLocked)
            {
                App.rvm.SetEditMode();
            }
        }

        /// <summary>
        /// Keeps the enable and disable edit-mode items exclusive while unlocked: when dem becomes
        /// visible, eem collapses, and the reverse.
        /// </summary>
        private void dem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!App.Settings.IsLocked)
            {
                eem.Visibility = dem.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// A second unpin path, through the unpin button's mouse-up, that also removes by Action.
        /// </summary>
        private void btn_unpin_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            App.rvm.RemovePinnedButton(Action);
        }

        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(190, 230, 253));
            BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(60, 127, 177));
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Alpha 0 makes both brushes fully transparent, clearing the hover highlight set on
            // enter.
            Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255));
            BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255));
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Headers are read again on every open, so a language switch shows up the next time
            // the menu appears.
            mi_Open.Header = App.languages.CurrentLanguage["OPEN"];
            mi_ofl.Header = App.languages.CurrentLanguage["OPENFILELOCATION"];
            eem.Header = App.languages.CurrentLanguage["ENABLEEDITMODE"];
            dem.Header = App.languages.CurrentLanguage["DISABLEEDITMODE"];
            mi_Remove.Header = App.languages.CurrentLanguage["REMOVEFROMLIST"];

            if (!App.Settings.IsLocked)
            {
                // In edit mode eem is left as it is here; dem_IsVisibleChanged sets it when dem
                // changes visibility.
                if (!App.rvm.EditMode)
                {
                    eem.Visibility = Visibility.Visible;
                }

                mitop.Visibility = Visibility.Visible;
                mibottom.Visibility = Visibility.Visible;
                mi_Remove.Visibility = Visibility.Visible;
            }
            else
            {
                // A locked menu keeps only Open and Open file location.
                eem.Visibility = Visibility.Collapsed;
                mitop.Visibility = Visibility.Collapsed;
                mibottom.Visibility = Visibility.Collapsed;
                mi_Remove.Visibility = Visibility.Collapsed;
            }
        }
    }
}
