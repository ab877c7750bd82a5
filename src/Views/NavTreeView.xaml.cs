/*
 * Code-behind for the navigation tree, where each node's NavTreeItem has a FullPathName that is a
 * file path, a folder path or a string starting with "metroID:". Clicking a node's button toggles
 * its expander for folders, or launches files and metroID entries and then hides the main window.
 * The context-menu handlers walk from the clicked MenuItem back to the node's NavTreeItem to open
 * it, open its location or toggle its pin. ContextMenu_Opened relabels the menu from the current
 * language and lock setting. Pin state is held by App.rvm and looked up by full path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RetroUIStart.Helpers;
using RetroUIStart.Models;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for NavTreeView.xaml
    /// </summary>
    public partial class NavTreeView
    {
        public NavTreeView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reloads Single Tree as top level folder has changed
        /// </summary>
        public void ReloadTree()
        {
            //http://stackoverflow.com/questions/2103672/invalid-cross-thread-access
            tree.Dispatcher.Invoke(new Action(App.rvm.SingleTree.ReloadTree));
        }

        /// <summary>
        /// CommandParameter holds the node's path string. Folders are checked first, so a path that
        /// exists as a directory never launches. A string that is neither an existing file or
        /// folder nor metroID-prefixed does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            //handle folder clicks
            if (System.IO.Directory.Exists((string)button.CommandParameter))
            {
                // Assumes the button sits directly inside an Expander; otherwise the cast throws.
                // Toggling rather than setting lets one click open the node and the next click
                // close it.
                var parentTreeExpander = (Expander)button.Parent;
                parentTreeExpander.IsExpanded = !parentTreeExpander.IsExpanded;
                return;
            }

            //handles file clicks or control clicks
            if (System.IO.File.Exists((string)button.CommandParameter) || ((string)button.CommandParameter).StartsWith("metroID:"))
            {
                AppLauncher.LaunchApp((String)button.CommandParameter);

                //Always hide the Start Menu after launching an app
                var mw = (MainWindow)Window.GetWindow(this);
                // GetWindow returns null when this view is not hosted in a window, and hiding is
                // skipped in that case.
                if (mw != null) mw.HideMe();
            }

        }

        /// <summary>
        /// Opens the containing folder. GetDirectoryName drops the last segment, so
        /// C:\Tools\app.exe opens C:\Tools and a folder opens its parent. metroID entries open a
        /// fixed shell location instead. The window is hidden even when neither branch ran.
        /// </summary>
        private void click_ofl(Object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            // The MenuItem's parent is the ContextMenu. Its PlacementTarget is the Expander the
            // menu opened on, that Expander's TemplatedParent is the TreeViewItem, and the
            // TreeViewItem's Header is the bound NavTreeItem. The other menu handlers repeat this
            // walk, and each cast throws if the template is laid out differently.
            var myContextMenu = (ContextMenu)menuItem.Parent;
            var parentTreeExpander = (Expander)myContextMenu.PlacementTarget;


            var treeViewItem = (TreeViewItem)parentTreeExpander.TemplatedParent;
            var menuviewmodel = (NavTreeItem)treeViewItem.Header; //get the NavTreeItem for this item.

            if (System.IO.File.Exists(menuviewmodel.FullPathName) || System.IO.Directory.Exists(menuviewmodel.FullPathName))
            {
                AppLauncher.LaunchApp(System.IO.Path.GetDirectoryName(menuviewmodel.FullPathName));
            }
            else if (menuviewmodel.FullPathName.StartsWith("metroID:"))
            {
                //This is a control and file system controls don't have any OFL.
                //Just go to the Default Location.
                System.Diagnostics.Process.Start("explorer", " shell:::{4234d49b-0245-4df3-b780-3893943456e1}");
            }

            var mw = (MainWindow)Window.GetWindow(this);
            if (mw != null) mw.HideMe();

        }

        /// <summary>
        /// Opens the item itself. Unlike Button_Click, a folder is launched here rather than
        /// expanded.
        /// </summary>
        private void click_open(Object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var myContextMenu = (ContextMenu)menuItem.Parent;
            var parentTreeExpander = (Expander)myContextMenu.PlacementTarget;

            var treeViewItem = (TreeViewItem)parentTreeExpander.TemplatedParent;
            var menuviewmodel = (NavTreeItem)treeViewItem.Header; //get the NavTreeItem for this item.

            if (System.IO.File.Exists(menuviewmodel.FullPathName) || System.IO.Directory.Exists(menuviewmodel.FullPathName) ||
                menuviewmodel.FullPathName.StartsWith("metroID:"))
            {
                AppLauncher.LaunchApp(menuviewmodel.FullPathName);
            }

            var mw = (MainWindow)Window.GetWindow(this);
            if (mw != null) mw.HideMe();

        }

        /// <summary>
        /// Toggles the pin, keyed by FullPathName. File and folder pins carry only a title and an
        /// action. metroID pins also copy the icon, icon background and icon path from the tree
        /// item. Unlike the other handlers, this one leaves the window open.
        /// </summary>
        private void click_pin(Object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var myContextMenu = (ContextMenu)menuItem.Parent;
            var parentTreeExpander = (Expander)myContextMenu.PlacementTarget;

            var treeViewItem = (TreeViewItem)parentTreeExpander.TemplatedParent;
            var menuviewmodel = (NavTreeItem)treeViewItem.Header; //get the NavTreeItem for this item.

            //Let's check if it is already pinned to start menu.
            if (AmIPinned(menuviewmodel.FullPathName))
            {
                App.rvm.RemovePinnedButton(menuviewmodel.FullPathName);
            }
            else
            {
                if (System.IO.File.Exists(menuviewmodel.FullPathName) || System.IO.Directory.Exists(menuviewmodel.FullPathName))
                {
                    var newPinnedButton = new PinnedButton
                    {
                        Title = menuviewmodel.FriendlyName,
                        Action = menuviewmodel.FullPathName
                    };
                    App.rvm.AddPinnedButton(newPinnedButton);
                }
                else if (menuviewmodel.FullPathName.StartsWith("metroID:"))
                {
                    var newPinnedButton = new PinnedButton
                    {
                        Action = menuviewmodel.FullPathName,
                        Icon = menuviewmodel.MyIcon,
                        IconBG = menuviewmodel.IconBG,
                        IconPath = menuviewmodel.IconPath,
                        Title = menuviewmodel.FriendlyName,
                    };
                    App.rvm.AddPinnedButton(newPinnedButton);
                }
            }
        }

        private void tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tree != null)
            {
                tree.ItemContainerGenerator.ContainerFromItem(sender);
            }
        }

        /// <summary>
        /// True when App.rvm finds a pinned button whose Action equals this exact path string.
        /// </summary>
        private bool AmIPinned(String fullpath)
        {
            return !(App.rvm.FindPinnedButtonByAction(fullpath) == null);
        }

        /// <summary>
        /// Runs on every open, so headers follow a language switch and the pin label follows pin
        /// changes made elsewhere. Example: with IsLocked false and the path already pinned,
        /// exp_PTSM shows the UNPINFROMFAVS text. With IsLocked true, the separator and the pin
        /// item are both collapsed.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var myContextMenu = (ContextMenu)sender;
            var itemCollection = myContextMenu.Items;
            var parentTreeExpander = (Expander)myContextMenu.PlacementTarget;
            var treeViewItem = (TreeViewItem)parentTreeExpander.TemplatedParent;
            var menuviewmodel = (NavTreeItem)treeViewItem.Header; //get the NavTreeItem for this item.

            // Items are matched by Name, and items with any other name are left unchanged.
            foreach (Control ctrl in itemCollection)
            {
                switch (ctrl.Name)
                {
                    case "exp_Open":
                        ((MenuItem)(ctrl)).Header = App.languages.CurrentLanguage["OPEN"];
                        break;
                    case "exp_OFL":
                        ((MenuItem)(ctrl)).Header = App.languages.CurrentLanguage["OPENFILELOCATION"];
                        break;
                    case "exp_Separator":
                        ctrl.Visibility = App.Settings.IsLocked ? Visibility.Collapsed : Visibility.Visible;
                        break;
                    case "exp_PTSM":
                        if (App.Settings.IsLocked)
                        {
                            ctrl.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            ctrl.Visibility = Visibility.Visible;
                            ((MenuItem)(ctrl)).Header = AmIPinned(menuviewmodel.FullPathName) ? App.languages.CurrentLanguage["UNPINFROMFAVS"] :
                                App.languages.CurrentLanguage["PINTOSTART"];
                        }
                        break;
                }
            }
        }



    }
}
