/*
 * Shows one folder or file entry of a browsable list as a WPF control. The constructor stores the
 * entry's text, icon, action path and type. GetMyChildren reads the folder at Action, merged with
 * SecondaryPath when set, and builds child entries whose MyParent points back here. Clicking a
 * folder entry makes it the navigator's current location and reloads the view, while clicking any
 * other entry launches Action and hides the main window. The pin area adds or removes a
 * PinnedButton in App.rvm, keyed by the Action path, which AmIPinned also uses to give each child
 * its initial pin state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Path = System.Windows.Shapes.Path;
using Color = System.Windows.Media.Color;
using RetroUIStart.Helpers;
using RetroUIStart.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace RetroUIStart.Views
{
    public partial class NavItemView : UserControl, IComparable<NavItemView>
    {
        /// <summary>
        /// Description, Action, ImageSource, IsPinned and IconBG are each bound in the constructor
        /// to a same-named path on the DataContext; IconPath and Icon are set only through their
        /// CLR properties.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(NavItemView));
        public static readonly DependencyProperty ActionProperty = DependencyProperty.Register(nameof(Action), typeof(string), typeof(NavItemView));
        public static readonly DependencyProperty IconPathProperty = DependencyProperty.Register(nameof(IconPath), typeof(string), typeof(NavItemView));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("icon", typeof(Icon), typeof(NavItemView));
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(NavItemView));
        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register(nameof(IsPinned), typeof(bool), typeof(NavItemView), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty IconBGProperty = DependencyProperty.Register(nameof(IconBG), typeof(SolidColorBrush), typeof(NavItemView));
        /// <summary>
        /// Chooses the hover style: false swaps lvBorder's background gradient, true toggles a
        /// 1-pixel border instead; the constructor sets it to false.
        /// </summary>
        readonly bool _bkSet;
        public NavItemView(string mydesc, ImageSource myimgsrc, string myact, int mytype, bool amipinned)
        {
            InitializeComponent();
            var anb = new System.Windows.Data.Binding(nameof(Action)) { Mode = System.Windows.Data.BindingMode.TwoWay };
            SetBinding(ActionProperty, anb);
            var dnb = new System.Windows.Data.Binding(nameof(Description)) { Mode = System.Windows.Data.BindingMode.TwoWay };
            SetBinding(DescriptionProperty, dnb);
            var inb = new System.Windows.Data.Binding(nameof(ImageSource)) { Mode = System.Windows.Data.BindingMode.TwoWay };
            SetBinding(ImageSourceProperty, inb);
            var ipnb = new System.Windows.Data.Binding(nameof(IsPinned)) { Mode = System.Windows.Data.BindingMode.TwoWay };
            SetBinding(IsPinnedProperty, ipnb);
            var ibgnb = new System.Windows.Data.Binding(nameof(IconBG)) { Mode = System.Windows.Data.BindingMode.TwoWay };
            SetBinding(IconBGProperty, ibgnb);
            // Assigning through the CLR IsPinned setter, not SetValue, is what applies the
            // matching pin style at creation.
            IsPinned = amipinned;
            TypeOf = mytype;
            Action = myact;
            Description = mydesc;
            Imagesource = myimgsrc;
            // The image and text controls get a one-time copy here; later changes to Imagesource
            // or Description do not reach them through this code.
            myimage.Source = Imagesource;
            mytext.Text = Description;
            _bkSet = false;
        }

        /// <summary>
        /// Second folder whose contents GetMyChildren merges with those of Action; null means only
        /// Action is read.
        /// </summary>
        public string SecondaryPath { get; set; }

        /// <summary>
        /// The entry whose GetMyChildren created this one.
        /// </summary>
        public NavItemView MyParent { get; set; }

        public string Action
        {
            get => (string)GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        /// <summary>
        /// Compared with NavItemViewType cast to int: File entries have no children and launch on
        /// click, while Folder entries navigate.
        /// </summary>
        public int TypeOf { get; set; }
        public string Args { get; set; }
        public string WorkingDir { get; set; }

        public ImageSource Imagesource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Each of these reads App.rvm on every access, so the values follow whatever the shared
        /// view model holds at that moment.
        /// </summary>
        public SolidColorBrush BorderColor => App.rvm.BorderColor;
        public Color GS0Color => App.rvm.GS0Color;
        public Color GS1Color => App.rvm.GS1Color;
        public Color GS2Color => App.rvm.GS2Color;
        public Color GS3Color => App.rvm.GS3Color;
        public Color GS4Color => App.rvm.GS4Color;
        public Color GS5Color => App.rvm.GS5Color;
        public Color GS0ColorOver => App.rvm.GS0ColorOver;
        public Color GS1ColorOver => App.rvm.GS1ColorOver;
        public Color GS2ColorOver => App.rvm.GS2ColorOver;
        public Color GS3ColorOver => App.rvm.GS3ColorOver;
        public Color GS4ColorOver => App.rvm.GS4ColorOver;
        public Color GS5ColorOver => App.rvm.GS5ColorOver;

        public bool IsPinned
        {
            get => (bool)GetValue(IsPinnedProperty);
            // WPF bindings and direct SetValue calls bypass this setter, so the pin style only
            // changes when IsPinned is assigned through this property.
            set
            {
                SetValue(IsPinnedProperty, value);
                if (value)
                    pin.Style = (Style)FindResource("sty_PathPinned");
                else pin.Style = (Style)FindResource("sty_PathUnpinned");
            }
        }

        public Icon Icon
        {
            get => (Icon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string IconPath
        {
            get => (string)GetValue(IconPathProperty);
            set => SetValue(IconPathProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public SolidColorBrush IconBG
        {
            get => (SolidColorBrush)GetValue(IconBGProperty);
            // As with IsPinned, grd_icon is repainted only when the value comes through this
            // setter.
            set
            {
                SetValue(IconBGProperty, value);
                grd_icon.Background = value;
            }
        }

        /// <summary>
        /// Ordinal comparison orders by character code, so "Zeta" sorts before "alpha" because 'Z'
        /// (90) is below 'a' (97); a null other throws.
        /// </summary>
        public int CompareTo(NavItemView other)
        {
            return string.Compare(Description, other.Description, StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds this entry's children in two groups: folders from Action and SecondaryPath merged
        /// by name, then files merged the same way. Each group is sorted by Description, and the
        /// files are placed ahead of the folders in the returned list. File entries and a missing
        /// Action folder yield an empty list.
        /// </summary>
        public virtual List<NavItemView> GetMyChildren()
        {
            // Maps a folder name to its index in items so a same-named folder from SecondaryPath
            // can be found; it is later reused for file names, where only the key check matters.
            // Keys compare case-sensitively.
            var myhash = new Hashtable();
            var items = new List<NavItemView>();
            var counter = 0;
            if (TypeOf == (int)NavItemViewType.File) return items;
            try
            {
                NavItemView niv;
                var di = new DirectoryInfo(Action);
                if (!di.Exists) return items;
                foreach (var d in di.GetDirectories())
                {
                    niv = new NavItemView(d.Name,
                            new BitmapImage(new Uri(@"Resources\Folder.png", UriKind.RelativeOrAbsolute)),
                            d.FullName, (int)NavItemViewType.Folder, AmIPinned(d.FullName)) { MyParent = this };
                    items.Add(niv);
                    myhash.Add(d.Name, counter++);
                }
                if (SecondaryPath != null)
                {
                    var sd = new DirectoryInfo(SecondaryPath);
                    if (sd.Exists)
                    {
                        foreach (var d in sd.GetDirectories())
                        {
                            // A folder present in both places becomes one entry, and its
                            // SecondaryPath is set so its own children merge both copies. Example:
                            // primary A and C with secondary B and A give A(0) and C(1), then A
                            // links its secondary copy and B is added at 2; sorting yields A, B,
                            // C.
                            if (myhash.ContainsKey(d.Name))
                            {
                                var rniv = items[(int)myhash[d.Name]];
                                rniv.SecondaryPath = d.FullName;
                                continue;
                            }
                            niv = new NavItemView(d.Name,
                                new BitmapImage(new Uri(@"Resources\Folder.png", UriKind.RelativeOrAbsolute)),
                                d.FullName, (int)NavItemViewType.Folder, AmIPinned(d.FullName)) { MyParent = this };
                            items.Add(niv);
                            myhash.Add(d.Name, counter++);
                        }
                    }
                }
                items.Sort();
                var files = new List<NavItemView>();
                // Cleared so that file names are checked for duplicates separately from folder
                // names.
                myhash.Clear();
                counter = 0;
                // Files that are hidden or system are left out.
                foreach (var file in di.GetFiles().Where(file => (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0))
                {
                    // Duplicates below are detected by the full file name including its extension,
                    // while the label comes from FileHelper.TrimExtension.
                    niv = new NavItemView(FileHelper.TrimExtension(file.Name), IconHelper.GetIcon(file.FullName, 32),
                           file.FullName, (int)NavItemViewType.File, AmIPinned(file.FullName)) { MyParent = this };
                    files.Add(niv);
                    myhash.Add(file.Name, counter++);
                }
                // A secondary folder that no longer exists adds no files.
                if (SecondaryPath != null && Directory.Exists(SecondaryPath))
                {
                    var sd = new DirectoryInfo(SecondaryPath);
                    foreach (var file in sd.GetFiles())
                    {
                        if ((file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0) continue;
                        // Primary files take precedence: a secondary file with the same name is
                        // skipped.
                        if (myhash.ContainsKey(file.Name)) continue;
                        niv = new NavItemView(FileHelper.TrimExtension(file.Name),
                            IconHelper.GetIcon(file.FullName, 32), file.FullName, (int)NavItemViewType.File,
                            AmIPinned(file.FullName)) { MyParent = this };
                        files.Add(niv);
                        myhash.Add(file.Name, counter++);
                    }
                }
                files.Sort();
                // Files go in front of the already sorted folders, so the list reads sorted files
                // first, then sorted folders.
                items.InsertRange(0, files);
            }
            catch (UnauthorizedAccessException){}
            // Only access denial is caught. In that case the list is returned as built so far,
            // which may be unsorted and holds no files, since files join only at the end. Other
            // I/O errors propagate to the caller.
            return items;
        }

        /// <summary>
        /// Toggles the pin and does nothing while settings are locked. When edit mode is on,
        /// App.rvm.SetEditMode is called before any change.
        /// </summary>
        private void lvPinBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (App.Settings.IsLocked) return;
            if (App.rvm.EditMode)
                App.rvm.SetEditMode();
            if (IsPinned)
            {
                // Pinned buttons are matched by Action, the same key AmIPinned looks up.
                App.rvm.RemovePinnedButton(Action);
                IsPinned = false;
                return;
            }
            // The new button copies this entry's current title, action, image, background and icon
            // path.
            var newpb = new PinnedButton
            {
                Title = Description,
                Action = Action,
                Icon = Imagesource,
                IconBG = IconBG,
                IconPath = IconPath,
            };
            App.rvm.AddPinnedButton(newpb);
            IsPinned = true;
        }

        private void lvBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (TypeOf == (int)NavItemViewType.Folder)
            {
                var mainWindow = (MainWindow)Window.GetWindow(this);
                if (mainWindow != null && mainWindow.mymodernview != null)
                {
                    // Opening a folder here starts a new branch of navigation, so forward history
                    // is cleared before moving.
                    mainWindow.mymodernview.programs.Mynavigator.Myfuturelocations.Clear();
                    mainWindow.mymodernview.programs.Mynavigator.CurrentLocation = this;
                    mainWindow.mymodernview.programs.LoadView(mainWindow.mymodernview.programs.Mynavigator.CurrentLocation);
                    mainWindow.mymodernview.programs.SetNav();
                }
            }
            else
            {
                AppLauncher.LaunchApp(Action);
                var mainWindow = (MainWindow)Window.GetWindow(this);
                // The window is hidden after the launch, and any exception from HideMe is ignored,
                // so launching still counts as done.
                try
                {
                    if (mainWindow != null) mainWindow.HideMe();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// True when App.rvm.Mydata holds a pinned button whose action equals fullpath;
        /// GetMyChildren uses it for each child's initial state.
        /// </summary>
        public bool AmIPinned(string fullpath)
        {
            PinnedButton pb = App.rvm.Mydata.FindPinnedButtonByAction(fullpath);
            if (pb == null) return false;
            return true;
        }

        private void lvBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // With _bkSet false, as the constructor leaves it, hover swaps between the lvblgbover
            // and lvblgb gradients; otherwise only the border thickness changes between 1 and 0.
            if (_bkSet)
            {
                lvBorder.BorderThickness = new Thickness(1);
                return;
            }
            lvBorder.Background = (LinearGradientBrush)lvBorder.FindResource("lvblgbover");
        }

        private void lvBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_bkSet)
            {
                lvBorder.BorderThickness = new Thickness(0);
                return;
            }
            lvBorder.Background = (LinearGradientBrush)lvBorder.FindResource("lvblgb");
        }

        private void lvPinBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // The pin area has its own hover gradients, applied regardless of _bkSet.
            lvPinBorder.Background = (LinearGradientBrush)lvPinBorder.FindResource("lvpblgbover");
        }

        private void lvPinBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            lvPinBorder.Background = (LinearGradientBrush)lvPinBorder.FindResource("lvpblgb");
        }
    }
}
