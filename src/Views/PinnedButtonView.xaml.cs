/*
 * Represents one pinned entry. Its Action, ModeVisibility and IconBG are bound TwoWay to the
 * same-named properties of its DataContext, and a click on its remove element asks App.rvm to drop
 * the pinned button that carries this Action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RetroUIStart.Views
{
    public partial class PinnedButtonView : Border
    {

        public PinnedButtonView()
        {
            InitializeComponent();
            // With no Source set, each binding follows whatever item is the current DataContext.
            Binding actionBinding = new Binding("Action")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(ActionProperty, actionBinding);

            Binding modevisibilityBinding = new Binding("ModeVisibility")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(ModeVisibilityProperty, modevisibilityBinding);


            Binding iconBGBinding = new Binding("IconBG")
            {
                Mode = BindingMode.TwoWay
            };

            SetBinding(IconBGProperty, iconBGBinding);
        }

        public string Action
        {
            get { return (string)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        /// <summary>
        /// The identifying string passed to RemovePinnedButton when this entry is removed.
        /// </summary>
        public static DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(string), typeof(PinnedButtonView));

        public Visibility ModeVisibility
        {
            get { return (Visibility)GetValue(ModeVisibilityProperty); }
            set { SetValue(ModeVisibilityProperty, value); }
        }

        public static DependencyProperty ModeVisibilityProperty =
            DependencyProperty.Register("ModeVisibility", typeof(Visibility), typeof(PinnedButtonView));


        public SolidColorBrush IconBG
        {
            get { return (SolidColorBrush)GetValue(IconBGProperty); }
            set { SetValue(IconBGProperty, value); }
        }

        /// <summary>
        /// Registered as SolidColorBrush, so SetValue rejects other Brush types and the getter's
        /// cast holds.
        /// </summary>
        public static DependencyProperty IconBGProperty =
            DependencyProperty.Register("IconBG", typeof(SolidColorBrush), typeof(PinnedButtonView));

        /// <summary>
        /// Handles the tunneling preview event, so the removal runs before child elements see the
        /// mouse-up. The entry is identified by Action alone.
        /// </summary>
        private void Remove_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            App.rvm.RemovePinnedButton(Action);
        }
    }
}
