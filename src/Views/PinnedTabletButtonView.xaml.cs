/*
 * A pinned tile in the tablet view that is itself a Border, with Action, ModeVisibility and IconBG
 * bound two-way to its DataContext. Removal goes through App.rvm by Action. Hovering swaps the
 * background rectangle's fill, stroke and shadow between the over and normal resources. TabletView
 * reads Action and ModeVisibility on this tile to decide whether a press launches it, and launches
 * only when ModeVisibility is Collapsed.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for PinnedTabletButtonView.xaml
    /// </summary>
    public partial class PinnedTabletButtonView : System.Windows.Controls.Border
    {
        public PinnedTabletButtonView()
        {
            this.InitializeComponent();
            // No Source is given, so each binding resolves against the inherited DataContext item.
            // Two-way mode lets values set on the tile reach that item.
            System.Windows.Data.Binding b = new System.Windows.Data.Binding("Action") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(ActionProperty, b);

            System.Windows.Data.Binding b1 = new System.Windows.Data.Binding("ModeVisibility") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(ModeVisibilityProperty, b1);

            System.Windows.Data.Binding b2 = new System.Windows.Data.Binding("IconBG") { Mode = System.Windows.Data.BindingMode.TwoWay };
            this.SetBinding(IconBGProperty, b2);
        }

        #region iStuff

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
            System.Windows.DependencyProperty.Register("Action", typeof(string), typeof(Views.PinnedTabletButtonView));

        public System.Windows.Visibility ModeVisibility
        {
            get
            {
                return (System.Windows.Visibility)GetValue(ModeVisibilityProperty);
            }
            set
            {
                SetValue(ModeVisibilityProperty, value);
            }
        }

        public static System.Windows.DependencyProperty ModeVisibilityProperty =
            System.Windows.DependencyProperty.Register("ModeVisibility", typeof(System.Windows.Visibility), typeof(Views.PinnedTabletButtonView));

        public System.Windows.Media.SolidColorBrush IconBG
        {
            get
            {
                return (System.Windows.Media.SolidColorBrush)GetValue(IconBGProperty);
            }
            set
            {
                SetValue(IconBGProperty, value);
            }
        }

        public static System.Windows.DependencyProperty IconBGProperty =
    System.Windows.DependencyProperty.Register("IconBG", typeof(System.Windows.Media.SolidColorBrush), typeof(Views.PinnedTabletButtonView));

        #endregion

        /// <summary>
        /// Preview events tunnel down before the bubbling handlers run. Removal is requested by
        /// Action alone, the same key the other views use when pinning.
        /// </summary>
        private void Remove_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.rvm.RemovePinnedButton(this.Action);
        }

        /// <summary>
        /// Fill and Effect come from resources looked up from rect_ButtonBG upward, while Stroke is
        /// a colour held on App.rvm. Border_MouseLeave sets the same three properties back, so a
        /// change here needs a matching change there.
        /// </summary>
        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.rect_ButtonBG.Fill = (LinearGradientBrush)rect_ButtonBG.FindResource("AppButtonLGBOver");
            this.rect_ButtonBG.Stroke = App.rvm.ABBGBorderOverColor;
            this.rect_ButtonBG.Effect = (DropShadowEffect)rect_ButtonBG.FindResource("AppButtonDropShadowOver");
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.rect_ButtonBG.Fill = (LinearGradientBrush)rect_ButtonBG.FindResource("AppButtonLGB");
            this.rect_ButtonBG.Stroke = App.rvm.ABBGBorderColor;
            this.rect_ButtonBG.Effect = (DropShadowEffect)rect_ButtonBG.FindResource("AppButtonDropShadow");
        }
    }
}
