/*
 * Shows the children of the current navigation location as items in btnGrid, starting from a root
 * Programs folder built once in the constructor. Mynavigator holds the current location and
 * reports whether Back is possible. The Back, Home and reset paths each set CurrentLocation,
 * refill the grid through LoadView, then refresh the Back button with SetNav.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RetroUIStart.Helpers;

namespace RetroUIStart.Views
{
    public partial class NavView : WrapPanel
    {
        public Navigator Mynavigator = new Navigator();
        /// <summary>
        /// Kept so Home and ResetView return to the same root instance rather than creating a new
        /// one.
        /// </summary>
        private readonly NavItemView _rootLocation;

        public NavView()
        {
            InitializeComponent();

            _rootLocation = new RootNavItemView("Programs", null, "", (int)NavItemViewType.Folder, false);
            LoadView(_rootLocation);
            Mynavigator.CurrentLocation = _rootLocation;
        }

        /// <summary>
        /// Redraws the current location without changing navigation state or the Back button.
        /// </summary>
        public void ReloadView()
        {
            LoadView(Mynavigator.CurrentLocation);
        }

        public void ResetView()
        {
            Mynavigator.CurrentLocation = _rootLocation;
            LoadView(Mynavigator.CurrentLocation);
            SetNav();
        }

        private bool AmIPinned(string fullpath)
        {
            if (App.rvm.FindPinnedButtonByAction(fullpath) != null) return true;
            return false;
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so when LoadView returns the grid has been cleared
        /// and refilled. Loading the same location twice gives the same items rather than
        /// duplicates, because the clear comes first.
        /// </summary>
        public void LoadView(NavItemView currentLocation)
        {
            if (btnGrid.Items.Count > 0)
                btnGrid.Dispatcher.Invoke(new Action(btnGrid.Items.Clear));

            //Load the buttons in the current location
            List<NavItemView> subDirs = currentLocation.GetMyChildren();

            foreach (NavItemView button in subDirs)
            {
                // ItemCollection.Add is wrapped in AddItemDelegate so it can be passed to
                // Dispatcher.Invoke with the child as its one argument; each child gets its own
                // dispatcher call.
                AddItemDelegate action = btnGrid.Items.Add;
                btnGrid.Dispatcher.Invoke(action, new object[] {button});
            }
        }

        /// <summary>
        /// Only the Back button's enabled state is refreshed here.
        /// </summary>
        public void SetNav()
        {
            //Allow or disallow the browse buttons
            btnBack.IsEnabled = Mynavigator.CanGoBack();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Checked here as well, so a click never asks the navigator for a previous location it
            // cannot give.
            if (Mynavigator.CanGoBack())
            {
                Mynavigator.CurrentLocation = Mynavigator.GetPreviousLocation();
                LoadView(Mynavigator.CurrentLocation);
                SetNav();
            }
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            Mynavigator.CurrentLocation = _rootLocation;
            LoadView(Mynavigator.CurrentLocation);
            SetNav();
        }


        private delegate int AddItemDelegate(NavItemView b);
    }
}
