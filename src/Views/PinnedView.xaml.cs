/*
 * Turns presses on pinned tiles into app launches, touch drags into vertical scrolling, a
 * right-click into edit mode, and list drag-reorders into moves in the view model. The touch-down
 * handler records the start point and scroll offset, and the touch-move handler stores travel in
 * deltaTouch. The mouse-up handler reads that travel, so a press that moved 15 or more pixels
 * vertically does not launch. pinnedbutton holds the tile found at the latest press or touch down
 * and is shared by all these handlers. A tile launches only while its ModeVisibility is Collapsed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PixelLab.Wpf;
using RetroUIStart.Helpers;
using RetroUIStart.Models;
using RetroUIStart.ViewModels;

namespace RetroUIStart.Views
{
    public partial class PinnedView : UserControl
    {
        /// <summary>
        /// A move under this on both axes does not scroll; on release, only vertical travel under
        /// it still lets a tile launch.
        /// </summary>
        private const double PixelsToMoveToBeConsideredScroll = 15d;

        private Point deltaTouch;
        private PinnedButtonView pinnedbutton;
        private Point startOffset;
        private Point startTouch;

        public PinnedView()
        {
            InitializeComponent();
        }

        private void pinnedgrid_ReorderRequested(object sender, ReorderEventArgs e)
        {
            // Outside edit mode a reorder is ignored, leaving both the collection and the model
            // unchanged.
            if (App.rvm.EditMode)
            {
                ObservableCollection<PinnedButtonViewModel> buttons = App.rvm.PinnedApps.Buttons;
                ReorderListBox listBox = (ReorderListBox)e.OriginalSource;

                PinnedButtonViewModel movedItem = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ItemContainer);
                PinnedButtonViewModel targetItem = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ToContainer);
                PinnedButton movedButton = movedItem.Button;
                PinnedButton targetButton = targetItem.Button;

                // Indexes are read before either move, so Move uses positions from the list as it
                // stood; moving the item at 0 onto the item at 3 gives Move(0, 3) and shifts the
                // others up one.
                int oldIndex = buttons.IndexOf(movedItem);
                int newIndex = buttons.IndexOf(targetItem);

                App.rvm.MovePinnedButton(movedButton, targetButton);
                buttons.Move(oldIndex, newIndex);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A press starts a new gesture: a press outside the scroll viewer finds no tile, and a
            // mouse press keeps no travel from an earlier touch scroll.
            pinnedbutton = null;
            if (e.StylusDevice == null)
                deltaTouch = new Point();
            if (sv.IsMouseOver)
            {
                pinnedbutton = TreeHelper.TryFindFromPoint<PinnedButtonView>(this, e.GetPosition(this));
                // Capture is taken only for a collapsed tile, so its release still reaches this
                // control if the pointer leaves.
                if (pinnedbutton != null && pinnedbutton.ModeVisibility == Visibility.Collapsed)
                {
                    CaptureMouse();
                }
            }
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            // Only vertical travel counts: a drag of 10 up and 40 sideways leaves deltaTouch.Y at
            // 10 and still launches, while 20 up does not.
            if (pinnedbutton != null && pinnedbutton.ModeVisibility == Visibility.Collapsed && Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
            {
                AppLauncher.LaunchApp(pinnedbutton.Action);
                MainWindow window = (MainWindow)Window.GetWindow(this);
                // GetWindow gives null when the control is not hosted in a window, and then
                // nothing is hidden.
                if (window != null)
                {
                    window.HideMe();
                }
            }
            base.OnPreviewMouseUp(e);
        }

        private void sv_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            pinnedbutton = TreeHelper.TryFindFromTouchPoint<PinnedButtonView>(this, e.GetTouchPoint(element));
            // Each touch starts with no travel, so a tap after a scroll still launches.
            deltaTouch = new Point();
            if (element == null)
            {
                return;
            }

            TouchPoint touchPoint = e.GetTouchPoint(element);
            startTouch.Y = touchPoint.Position.Y;
            startTouch.X = touchPoint.Position.X;
            startOffset.X = sv.HorizontalOffset;
            startOffset.Y = sv.VerticalOffset;
            // Capturing the touch keeps move and up events coming to this element while the finger
            // strays off it.
            element.CaptureTouch(e.TouchDevice);
        }

        private void sv_TouchMove(object sender, TouchEventArgs e)
        {
            TouchPoint touchPoint = e.GetTouchPoint(this);
            // Measured as start minus current, so dragging a finger upward gives a positive delta
            // and scrolls down. deltaTouch is reset at each touch down, so a tap decision on
            // mouse-up sees only this gesture's distance.
            deltaTouch = new Point(startTouch.X - touchPoint.Position.X, startTouch.Y - touchPoint.Position.Y);
            if (Math.Abs(deltaTouch.X) < PixelsToMoveToBeConsideredScroll && Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
            {
                return;
            }

            // Travel is tripled: a start offset of 100 and a finger moved up 20 gives offset 160.
            double offset = startOffset.Y + deltaTouch.Y * 3d;
            // With a tile under the finger, scrolling happens only if that tile is collapsed; with
            // no tile it always scrolls.
            if (pinnedbutton != null)
            {
                if (pinnedbutton.ModeVisibility == Visibility.Collapsed)
                {
                    sv.ScrollToVerticalOffset(offset);
                }
            }
            else
            {
                sv.ScrollToVerticalOffset(offset);
            }
        }

        private void sv_TouchUp(object sender, TouchEventArgs e)
        {
            // Marking touch-up handled stops it reaching later handlers on the route.
            e.Handled = true;
        }

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A locked setting keeps the right-click from entering edit mode.
            if (!App.Settings.IsLocked)
            {
                App.rvm.SetEditMode();
            }
        }
    }
}
