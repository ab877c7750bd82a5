/*
 * A library entry whose main border launches its Action and whose second border toggles a
 * start-menu pin for it. The constructor binds Action, IsPinned and Description to the same-named
 * properties of the inherited DataContext, so the bound item feeds the control and pin changes
 * flow back to it. The pinned list itself lives in App.rvm and is keyed by the Action string. The
 * two theme methods restyle both borders inside the LibButton template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RetroUIStart.Helpers;
using RetroUIStart.Models;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for LibrariesButtonView.xaml
    /// </summary>
    public partial class LibrariesButtonView
    {
        public LibrariesButtonView()
        {
            this.InitializeComponent();
            // No Source is given, so each binding resolves against whatever DataContext this
            // control inherits. Two-way mode lets the IsPinned assignments in the pin handler
            // reach the bound item, not just this control.
            System.Windows.Data.Binding b = new System.Windows.Data.Binding("Action") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(ActionProperty, b);

            System.Windows.Data.Binding b1 = new System.Windows.Data.Binding("IsPinned") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(IsPinnedProperty, b1);

            System.Windows.Data.Binding b2 = new System.Windows.Data.Binding("Description") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(DescriptionProperty, b2);
        }

        #region iStuff
        public static readonly System.Windows.DependencyProperty DescriptionProperty =
               System.Windows.DependencyProperty.Register("Description", typeof(string), typeof(Views.LibrariesButtonView));

        public string Action
        {
            get
            {
                return (string)GetValue(ActionProperty);
            }
            set
            {
                SetValue(ActionProperty, value);
            }
        }

        public static System.Windows.DependencyProperty ActionProperty =
            System.Windows.DependencyProperty.Register("Action", typeof(string), typeof(Views.LibrariesButtonView));

        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        public bool IsPinned
        {
            get
            {
                return (bool)GetValue(IsPinnedProperty);
            }
            set
            {
                SetValue(IsPinnedProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty IsPinnedProperty =
            System.Windows.DependencyProperty.Register("IsPinned", typeof(bool), typeof(Views.LibrariesButtonView), new FrameworkPropertyMetadata());
        #endregion

        /// <summary>
        /// Toggles the pin. Removal is requested by Action alone, and adding copies Description
        /// into the pin's Title. Flipping IsPinned locally is what sends the next click down the
        /// other branch.
        /// </summary>
        private void lvPinBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (App.rvm.EditMode == true)
            {
                App.rvm.SetEditMode();
            }

            if (IsPinned == true)
            {
                App.rvm.RemovePinnedButton(this.Action);
                this.IsPinned = false;
            }
            else
            {
                PinnedButton b = new PinnedButton
                {
                    Title = this.Description,
                    Action = this.Action
                };
                App.rvm.AddPinnedButton(b);
                this.IsPinned = true;
            }
        }

        private void lvBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Launches whatever Action holds. Nothing here hides the window, unlike the launches
            // in the tree view.
            AppLauncher.LaunchApp(this.Action);

        }

        public void SetGrayTheme()
        {

            // FindName searches the applied template of LibButton, so this must run after that
            // template exists; before that it returns null and setting Style throws. FindResource
            // throws if the style key is not found up the resource tree.
            Border lvBorder = (System.Windows.Controls.Border)this.LibButton.Template.FindName("lvBorder", this);
            lvBorder.Style = (Style)this.FindResource("sty_BorderTextButtonGray");
            Border lvPinBorder = (System.Windows.Controls.Border)this.LibButton.Template.FindName("lvPinBorder", this);
            lvPinBorder.Style = (Style)this.FindResource("sty_BorderTextButtonGray");

        }

        /// <summary>
        /// Same as SetGrayTheme but with the blue style; both borders always receive the same
        /// style.
        /// </summary>
        public void SetBlueTheme()
        {
            Border lvBorder = (System.Windows.Controls.Border)this.LibButton.Template.FindName("lvBorder", this);
            lvBorder.Style = (Style)this.FindResource("sty_BorderTextButtonBlue");
            Border lvPinBorder = (System.Windows.Controls.Border)this.LibButton.Template.FindName("lvPinBorder", this);
            lvPinBorder.Style = (Style)this.FindResource("sty_BorderTextButtonBlue");

        }



    }
}
