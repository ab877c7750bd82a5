using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RetroUIStart.Views
{
    /// <summary>
    /// A tile of the tablet buttons in a Win7 view. Win7PinnedTabletButtonView and
    /// Win7MidPinnedButtonView differ only in layout; each list view hit-tests its own type. The
    /// DataContext is the tile's PinnedButtonViewModel.
    /// </summary>
    public class Win7TabletButtonBase : Border
    {
        public static DependencyProperty ActionProperty = DependencyProperty.Register("Action", typeof(string), typeof(Win7TabletButtonBase));
        public static DependencyProperty ModeVisibilityProperty = DependencyProperty.Register("ModeVisibility", typeof(Visibility), typeof(Win7TabletButtonBase));
        public static DependencyProperty IconBGProperty = DependencyProperty.Register("IconBG", typeof(SolidColorBrush), typeof(Win7TabletButtonBase));

        public Win7TabletButtonBase()
        {
            // Bound two-way by name to the DataContext, as in Win7PinnedButtonView; the list view
            // reads Action and ModeVisibility of the tile it finds under the pointer.
            SetBinding(ActionProperty, new Binding("Action") { Mode = BindingMode.TwoWay });
            SetBinding(ModeVisibilityProperty, new Binding("ModeVisibility") { Mode = BindingMode.TwoWay });
            SetBinding(IconBGProperty, new Binding("IconBG") { Mode = BindingMode.TwoWay });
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

        /// <summary>
        /// The remove button shows only in edit mode; removal goes by the tile's Action.
        /// </summary>
        protected void btn_unpin_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.rvm.RemovePinnedButton(Action);
        }
    }
}
