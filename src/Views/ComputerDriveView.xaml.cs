/*
 * Displays one drive entry and lets the user launch or pin it. The constructor binds four
 * dependency properties two-way to the same-named properties of the DataContext. A click on the
 * main border launches Action. A click on the pin border adds or removes a pinned entry in
 * App.rvm, using Action as the key and an icon chosen from DriveTypeID. SetTheme restyles both
 * borders, which it finds by name inside CompButton's template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RetroUIStart.Helpers;
using RetroUIStart.Models;
using RetroUIStart.ViewModels;
using Thinix.Web;

namespace RetroUIStart.Views
{
    public partial class ComputerDriveView : UserControl
    {
        /// <summary>
        /// Action serves as both the launch target and the pin key: the main click launches it, and
        /// unpinning passes only this string to RemovePinnedButton.
        /// </summary>
        public static DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(string), typeof(ComputerDriveView));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(ComputerDriveView));

        public static readonly DependencyProperty IsPinnedProperty =
                    DependencyProperty.Register("IsPinned", typeof(Boolean), typeof(ComputerDriveView),
                    new FrameworkPropertyMetadata());

        /// <summary>
        /// Read only by GetDriveTypeIcon: values 0 to 5 select a specific icon, and any other value
        /// falls back to the unknown icon.
        /// </summary>
        public static readonly DependencyProperty DriveTypeIDProperty =
            DependencyProperty.Register("DriveTypeID", typeof(int), typeof(ComputerDriveView));


        public ComputerDriveView()
        {
            InitializeComponent();
            // The bindings have no Source, so they resolve against the DataContext. Because they
            // are TwoWay, values set on this control, such as IsPinned in the pin handler, are
            // written back to the bound item's property.
            Binding actionBinding = new Binding("Action")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(ActionProperty, actionBinding);

            Binding isPinnedBinding = new Binding("IsPinned")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(IsPinnedProperty, isPinnedBinding);


            Binding descriptionBinding = new Binding("Description")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(DescriptionProperty, descriptionBinding);


            Binding driveTypeIDBinding = new Binding("DriveTypeID")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(DriveTypeIDProperty, driveTypeIDBinding);
        }

        public string Action
        {
            get { return (string)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }


        public int DriveTypeID
        {
            get { return (int)GetValue(DriveTypeIDProperty); }
            set { SetValue(DriveTypeIDProperty, value); }
        }


        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        /// <summary>
        /// Builds a new BitmapImage from a relative Resources path on every call. For example, 2
        /// gives cddvddrive.png, while 4, 9 and -1 all give unknown.png (4 through its own case,
        /// the others through default).
        /// </summary>
        private ImageSource GetDriveTypeIcon(int drivetype)
        {
            switch (drivetype)
            {
                case 0: //HDD
                    return new BitmapImage(new Uri(@"Resources\localdisk.png", UriKind.RelativeOrAbsolute));

                case 1: //Network Drive
                    return new BitmapImage(new Uri(@"Resources\networkdrive.png", UriKind.RelativeOrAbsolute));
                    
                case 2: //CD/DVD
                    return new BitmapImage(new Uri(@"Resources\cddvddrive.png", UriKind.RelativeOrAbsolute));

                case 3: //USB/Removable Disk
                    return new BitmapImage(new Uri(@"Resources\removable.png", UriKind.RelativeOrAbsolute));

                case 4: //Unknown
                    return new BitmapImage(new Uri(@"Resources\unknown.png", UriKind.RelativeOrAbsolute));
  
                case 5: //Computer
                    return new BitmapImage(new Uri(@"Resources\computer.png", UriKind.RelativeOrAbsolute));

                default: //Unknown
                    return new BitmapImage(new Uri(@"Resources\unknown.png", UriKind.RelativeOrAbsolute));
            }
         
        }


        /// <summary>
        /// Toggles this drive's pinned state. Pinning builds a PinnedButton from the current
        /// Description, Action and drive icon. Unpinning identifies the entry by Action alone.
        /// </summary>
        private void lvPinBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (App.rvm.EditMode) App.rvm.SetEditMode();

            if (IsPinned)
            {
                App.rvm.RemovePinnedButton(Action);
                // Set only after the call to App.rvm, so the flag (and, through the TwoWay
                // binding, the source item) follows the pinned list.
                IsPinned = false;
            }
            else
            {
                var button = new PinnedButton
                {
                    Title = Description,
                    Action = Action,
                    Icon = GetDriveTypeIcon(DriveTypeID)
                };

                App.rvm.AddPinnedButton(button);
                IsPinned = true;
            }
        }


        /// <summary>
        /// Passes the current Action string to AppLauncher, the same string used as the pin key.
        /// </summary>
        private void lvBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           AppLauncher.LaunchApp(Action);
        }


        /// <summary>
        /// Theme 0 applies gray, 1 applies blue; any other value leaves the current styles
        /// unchanged.
        /// </summary>
        public void SetTheme(int theme)
        {
            if (theme == 0) SetGrayTheme();
            if (theme == 1) SetBlueTheme();
        }


        /// <summary>
        /// Both borders live inside CompButton's control template, so they can only be found after
        /// that template has been applied; before then FindName returns null and setting Style
        /// fails. FindResource throws if the named style is not in scope.
        /// </summary>
        private void SetGrayTheme()
        {
            var lvBorder = (System.Windows.Controls.Border)CompButton.Template.FindName("lvBorder", CompButton);
            var lvPinBorder = (System.Windows.Controls.Border)CompButton.Template.FindName("lvPinBorder", CompButton);

            lvBorder.Style = (Style)FindResource("sty_BorderTextButtonGray");
            lvPinBorder.Style = (Style)FindResource("sty_BorderTextButtonGray");
       }


        /// <summary>
        /// Same lookup as SetGrayTheme, with the blue style applied to both borders.
        /// </summary>
        private void SetBlueTheme()
        {
            var lvBorder = (System.Windows.Controls.Border)CompButton.Template.FindName("lvBorder", CompButton);
            var lvPinBorder = (System.Windows.Controls.Border)CompButton.Template.FindName("lvPinBorder", CompButton);

            lvBorder.Style = (Style)FindResource("sty_BorderTextButtonBlue");
            lvPinBorder.Style = (Style)FindResource("sty_BorderTextButtonBlue");
        }

    }
}
