/*
 * Handles input on a scrollable grid of pinned tiles. A press or touch finds the PinnedButtonView
 * under the pointer. Touch movement past a threshold scrolls the viewer sv vertically. On release,
 * the tile's action is launched only if vertical travel stayed under that same threshold. The
 * fields pinnedbutton, startTouch, startOffset and deltaTouch carry one gesture's state from the
 * down handler, through move, to the up handler. In edit mode, drag reordering moves items in
 * App.rvm.TabletViewApps.Buttons, and a right-click turns edit mode on unless the settings are
 * locked.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using RetroUIStart.ViewModels;
using RetroUIStart.Helpers;
using RetroUIStart.Models;
using PixelLab.Wpf;


namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for MidTabletView.xaml
    /// </summary>
    public partial class MidTabletView : UserControl
    {
        /// <summary>
        /// Travel in device-independent pixels below which a gesture counts as a tap rather than a
        /// scroll; both the move and release handlers compare against it.
        /// </summary>
        private const double PixelsToMoveToBeConsideredScroll = 15;
        /// <summary>
        /// Start position minus current position, so dragging the finger upward gives a positive Y
        /// and scrolls the content down.
        /// </summary>
        private Point deltaTouch;
        private PinnedButtonView pinnedbutton;
        private Point startOffset;
        private Point startTouch;

        public MidTabletView() {
            this.InitializeComponent();
        }

        private void pinnedgrid_ReorderRequested(object sender, ReorderEventArgs e) {

            // Reorder drags are ignored unless edit mode is on.
            if (App.rvm.EditMode) {
                ObservableCollection<PinnedButtonViewModel> pinnedapps = App.rvm.TabletViewApps.Buttons;
                ReorderListBox listBox = (ReorderListBox)e.OriginalSource;
                // Maps each dragged and target container back to its view model so the indexes can
                // be found in the bound collection.
                PinnedButtonViewModel button = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ItemContainer);
                PinnedButtonViewModel toButton = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ToContainer);
                // Retrieve the index of the items.
                int oldIndex = pinnedapps.IndexOf(button);
                int newIndex = pinnedapps.IndexOf(toButton);
                // Move the item.
                pinnedapps.Move(oldIndex, newIndex);
                // MoveTVButton is called only after the collection has been reordered.
                App.rvm.MoveTVButton();
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e) {

            // A press starts a new gesture: a press outside the scroll viewer finds no tile, and a
            // mouse press keeps no travel from an earlier touch scroll.
            pinnedbutton = null;
            if (e.StylusDevice == null)
                deltaTouch = new Point();
            if (sv.IsMouseOver) {
                pinnedbutton = TreeHelper.TryFindFromPoint<PinnedButtonView>(this, e.GetPosition(this));
                if (pinnedbutton != null) {
                    // Capture keeps the left-button release routed to this control even if the
                    // pointer leaves the tile, so the release handler can still decide whether to
                    // launch.
                    if (pinnedbutton.Action == "AddBlank" || pinnedbutton.ModeVisibility == Visibility.Collapsed) {
                        CaptureMouse();
                    }
                }
            }
            base.OnPreviewMouseDown(e);

        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e) {

            if (IsMouseCaptured) {
                base.ReleaseMouseCapture();
            }

            if (pinnedbutton != null) {
                // The AddBlank tile launches on a tap whatever its ModeVisibility, and the window
                // is not hidden afterwards.
                if (pinnedbutton.Action == "AddBlank") {
                    if (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll) {
                        AppLauncher.LaunchApp(pinnedbutton.Action);
                    }


                } else if (!pinnedbutton.Action.StartsWith("{"))
                    if (pinnedbutton.ModeVisibility == Visibility.Collapsed) {
                        // Only vertical travel counts: a press that moved 10 pixels vertically
                        // launches, one that moved 20 is treated as a scroll.
                        if (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll) {
                            AppLauncher.LaunchApp(pinnedbutton.Action);
                            MainWindow mainwindow = (MainWindow)Window.GetWindow(this);
                            if (mainwindow != null) {
                                mainwindow.HideMe();
                            }
                        }
                    }
            }


            base.OnPreviewMouseUp(e);

        }

        private void sv_TouchDown(object sender, TouchEventArgs e) {
            FrameworkElement uiElement = sender as FrameworkElement;


            // The tile is looked up at the touch point relative to the sender and may be null,
            // which the move handler treats as empty space that scrolls.
            pinnedbutton = TreeHelper.TryFindFromTouchPoint<PinnedButtonView>(this, e.GetTouchPoint(uiElement));
            // Each touch starts with no travel, so a tap after a scroll still launches.
            deltaTouch = new Point();
            // Without a FrameworkElement sender, no start point, offset or touch capture is
            // recorded.
            if (uiElement == null)
                return;
            var touchPoint = e.GetTouchPoint(uiElement);
            startTouch.Y = touchPoint.Position.Y;
            startTouch.X = touchPoint.Position.X;

            // Saving the offsets at touch-down makes each move scroll relative to where this
            // gesture began, not to the previous move.
            startOffset.X = sv.HorizontalOffset;
            startOffset.Y = sv.VerticalOffset;


            // Capturing the touch keeps move and up events coming to the sender after the finger
            // leaves it.
            uiElement.CaptureTouch(e.TouchDevice);
        }

        private void sv_TouchMove(object sender, TouchEventArgs e) {
            var point = e.GetTouchPoint(this);
            deltaTouch = new Point(startTouch.X - point.Position.X,
                                          startTouch.Y - point.Position.Y);

            // Both axes must stay under the threshold to skip scrolling: a delta of (5, 12) does
            // nothing, while (20, 3) passes and still scrolls only vertically.
            if (Math.Abs(deltaTouch.X) < PixelsToMoveToBeConsideredScroll && Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                return;

            // Vertical travel is doubled: with a start offset of 100 and the finger moved up 30,
            // the target offset is 160.
            Double scrollToY = startOffset.Y + deltaTouch.Y * 2;



            // A touch on a tile whose ModeVisibility is not Collapsed does not scroll.
            if (pinnedbutton != null) {
                if (pinnedbutton.ModeVisibility == Visibility.Collapsed) {
                    sv.ScrollToVerticalOffset(scrollToY);
                    return;
                }

            } else {
                sv.ScrollToVerticalOffset(scrollToY);
            }



        }

        private void sv_TouchUp(object sender, TouchEventArgs e) {
            // Marks the touch-up handled so handlers further along the route do not receive it.
            e.Handled = true;
        }



        /// <summary>
        /// Right-clicking enters edit mode only when App.Settings.IsLocked is false.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            if (!App.Settings.IsLocked)
                App.rvm.SetEditMode();
        }


    }
}
