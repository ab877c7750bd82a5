using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PixelLab.Wpf;
using RetroUIStart.Helpers;
using RetroUIStart.ViewModels;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for TabletView.xaml
    /// </summary>
    public partial class TabletView
    {
        /// <summary>
        /// Movement in device-independent pixels below which a press counts as a tap and not a
        /// scroll. TouchMove checks it on both axes; the mouse-up launch checks only Y.
        /// </summary>
        private const double PixelsToMoveToBeConsideredScroll = 15d;
        /// <summary>
        /// sv_TouchMove writes this, and a touch down or a mouse press resets it. The mouse-up
        /// launch checks read whatever it last held.
        /// </summary>
        private Point deltaTouch;
        private PinnedTabletButtonView pinnedbutton;
        private Point startOffset;
        private Point startTouch;

        public TabletView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Works only in edit mode. The dragged item moves to the target's index, and the items in
        /// between shift by one. For example, dragging index 4 onto index 1 puts it at 1 and moves
        /// 1..3 to 2..4. MoveTVButton runs after the collection is updated.
        /// </summary>
        private void pinnedgrid_ReorderRequested(object sender, ReorderEventArgs e)
        {
            if (App.rvm.EditMode == true)
            {
                ObservableCollection<PinnedButtonViewModel> buttons = App.rvm.TabletViewApps.Buttons;
                ReorderListBox listBox = (ReorderListBox)e.OriginalSource;
                PinnedButtonViewModel itemMoved = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ItemContainer);
                PinnedButtonViewModel itemReplaced = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ToContainer);
                int index = buttons.IndexOf(itemMoved);
                int newIndex = buttons.IndexOf(itemReplaced);
                buttons.Move(index, newIndex);
                App.rvm.MoveTVButton();
            }
        }

        /// <summary>
        /// Handles MouseDown event of the PinnedApps ScrollViewer and the PinnedApps Buttons.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A press starts a new gesture: a press outside the scroll viewer finds no tile, and a
            // mouse press keeps no travel from an earlier touch scroll.
            this.pinnedbutton = null;
            if (e.StylusDevice == null)
                this.deltaTouch = new Point();
            // Mouse capture lets the matching button-up reach this control even if the pointer
            // leaves the tile. The button found here is kept for the button-up handler, which does
            // not hit-test again.
            if (sv.IsMouseOver)
            {
                //We search for a PinnedButton from the point where the user has clicked
                this.pinnedbutton = Helpers.TreeHelper.TryFindFromPoint<PinnedTabletButtonView>(this, e.GetPosition(this));

                if (this.pinnedbutton != null)
                {
                    //If the user clicks one of the parts of a PinnedTabletButtonView we capture the mouse
                    if (this.pinnedbutton.Action == "AddBlank" || this.pinnedbutton.ModeVisibility == System.Windows.Visibility.Collapsed)
                    {
                        CaptureMouse();
                    }
                }
            }

            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Handles MouseUp event of the PinnedApps ScrollViewer and the PinnedApps Buttons.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured) ReleaseMouseCapture();

            // pinnedbutton is the tile found at mouse-down or touch-down, not the one under the
            // pointer now.
            if (this.pinnedbutton != null)
            {
                // The "AddBlank" tile launches without hiding the window.
                if (this.pinnedbutton.Action == "AddBlank")
                {
                    if (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                    {
                        AppLauncher.LaunchApp(pinnedbutton.Action);
                    }
                }
                else
                {
                    //Lauch a pinned app if the userdidn't click on the Remove button and if the user didn't drag nor scroll pinned apps.
                    if (!this.pinnedbutton.Action.StartsWith("{") && (this.pinnedbutton.ModeVisibility == System.Windows.Visibility.Collapsed) && Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                    {
                        AppLauncher.LaunchApp(this.pinnedbutton.Action);
                        //Always hide the Start Menu after launching an app, except if the user opens the editor
                        var mw = (MainWindow)Window.GetWindow(this);
                        if (mw != null) mw.HideMe();
                    }
                }
            }

            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Records the start point and the starting scroll offset, which TouchMove measures
        /// against. Capturing the touch keeps TouchMove coming when the finger leaves the element.
        /// </summary>
        private void sv_TouchDown(object sender, TouchEventArgs e)
        {
            var uielem = sender as FrameworkElement;

            //intial touch we searh for a PinnedButton from the point where the user has clicked
            this.pinnedbutton = Helpers.TreeHelper.TryFindFromTouchPoint<PinnedTabletButtonView>(this, e.GetTouchPoint(uielem));
            // Each touch starts with no travel, so a tap after a scroll still launches.
            this.deltaTouch = new Point();


            if (uielem == null) return;

            TouchPoint tp = e.GetTouchPoint(uielem);
            startTouch.Y = tp.Position.Y;
            startTouch.X = tp.Position.X;
            startOffset.X = sv.HorizontalOffset;
            startOffset.Y = sv.VerticalOffset;
            uielem.CaptureTouch(e.TouchDevice);
        }
        private void sv_TouchMove(object sender, TouchEventArgs e)
        {
            // Per the XAML these handlers sit on the UserControl itself, so sender is this control
            // and both points share one coordinate space.
            TouchPoint tp = e.GetTouchPoint(this);
            this.deltaTouch = new Point(startTouch.X - tp.Position.X, startTouch.Y - tp.Position.Y);

            // wait for a minimum number of pixels to move before we actually scroll
            if ((Math.Abs(deltaTouch.X) < PixelsToMoveToBeConsideredScroll) &&
                (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll))
            {
                return;
            }

            // The finger's travel is doubled. Start offset 100, start Y 400, now Y 370: delta 30,
            // so the new offset is 160.
            double newOffset = startOffset.Y + (deltaTouch.Y * 2);
            // When a tile is under the finger, scrolling happens only if its ModeVisibility is
            // Collapsed. Otherwise the move is left to the list.
            if (this.pinnedbutton != null)
            {
                if (this.pinnedbutton.ModeVisibility == System.Windows.Visibility.Collapsed)
                    sv.ScrollToVerticalOffset(newOffset);
            }
            else
                sv.ScrollToVerticalOffset(newOffset);
        }
        private void sv_TouchUp(object sender, TouchEventArgs e)
        {
            //Handle the TouchUp so that the event isn't transfered to the MouseUp.
            e.Handled = true;
        }
        /// <summary>
        /// Right-click calls SetEditMode only while the settings are not locked.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!App.Settings.IsLocked)
            {
                App.rvm.SetEditMode();
            }
        }

    }
}
