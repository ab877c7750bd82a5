/*
 * Handles input on a scrollable list of pinned tiles. Each press or touch finds the
 * Win7PinnedButtonView under the pointer and records where the gesture started. Touch movement
 * past a threshold scrolls the viewer sv vertically. A release with little vertical travel
 * launches the tile's action and hides the main window. The fields pinnedbutton, startTouch,
 * startOffset and deltaTouch hold one gesture's state across the down, move and up handlers. In
 * edit mode, drag reordering moves buttons both through App.rvm.MovePinnedButton and in
 * App.rvm.PinnedApps.Buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RetroUIStart.ViewModels;
using RetroUIStart.Helpers;
using RetroUIStart.Models;

using PixelLab.Wpf;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for Win7PinnedView.xaml
    /// </summary>

    public partial class Win7PinnedView : UserControl
    {
        /// <summary>
        /// Travel in device-independent pixels below which a gesture is a tap; both the move and
        /// release handlers compare against it.
        /// </summary>
        private const double PixelsToMoveToBeConsideredScroll = 15;
        /// <summary>
        /// Start position minus current position, so an upward drag gives a positive Y.
        /// </summary>
        private Point deltaTouch;
        private Win7PinnedButtonView pinnedbutton;
        private Point startOffset;
        private Point startTouch;

        public Win7PinnedView() {
            this.InitializeComponent();
        }


        private void win7pinned_ReorderRequested(object sender, ReorderEventArgs e) {

            // Drag reordering only takes effect in edit mode.
            if (App.rvm.EditMode) {
                ObservableCollection<PinnedButtonViewModel> pinnedapps = App.rvm.PinnedApps.Buttons;
                ReorderListBox listBox = (ReorderListBox)e.OriginalSource;
                // The underlying PinnedButton models of the dragged and target items are passed to
                // MovePinnedButton, while their view models are used for the collection indexes.
                PinnedButton button = ((PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ItemContainer)).Button;
                PinnedButton toButton = ((PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ToContainer)).Button;
                PinnedButtonViewModel buttonvm = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ItemContainer);
                PinnedButtonViewModel toButtonvm = (PinnedButtonViewModel)listBox.ItemContainerGenerator.ItemFromContainer(e.ToContainer);
                // Retrieve the index of the items.
                int oldIndex = pinnedapps.IndexOf(buttonvm);
                int newIndex = pinnedapps.IndexOf(toButtonvm);
                // Move the item.              
                App.rvm.MovePinnedButton(button, toButton);
                pinnedapps.Move(oldIndex, newIndex);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e) {
            // A press starts a new gesture: a press outside the scroll viewer finds no tile, and a
            // mouse press keeps no travel from an earlier touch scroll.
            pinnedbutton = null;
            if (e.StylusDevice == null)
                deltaTouch = new Point();
            if (sv.IsMouseOver) {
                pinnedbutton = TreeHelper.TryFindFromPoint<Win7PinnedButtonView>(this, e.GetPosition(this));
                if (pinnedbutton != null) {
                    // Only tiles whose ModeVisibility is Collapsed capture the mouse, and the same
                    // condition gates launching on release.
                    if (pinnedbutton.ModeVisibility == Visibility.Collapsed) {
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
                if (pinnedbutton.ModeVisibility == Visibility.Collapsed) {
                    // Only vertical travel is checked: 10 pixels still launches, 20 counts as a
                    // scroll.
                    if (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll) {
                        AppLauncher.LaunchApp(pinnedbutton.Action);
                        MainWindow mainwindow = (MainWindow)Window.GetWindow(this);
                        if (mainwindow != null) {
                            // When isStudentVersion is set, C1002 on myretrolytics is incremented
                            // once per launch, before the window is hidden.
                            if (mainwindow.isStudentVersion) {
                                mainwindow.myretrolytics.C1002 += 1;
                            }
                            mainwindow.HideMe();
                        }
                    }
                }
            }


            base.OnPreviewMouseUp(e);

        }

        private void sv_TouchDown(object sender, TouchEventArgs e) {
            FrameworkElement uiElement = sender as FrameworkElement;

            // May be null when the touch lands between tiles; the move handler then scrolls
            // freely.
            pinnedbutton = TreeHelper.TryFindFromTouchPoint<Win7PinnedButtonView>(this, e.GetTouchPoint(uiElement));
            // Each touch starts with no travel, so a tap after a scroll still launches.
            deltaTouch = new Point();
            // Without a FrameworkElement sender, no start point, offset or capture is recorded.
            if (uiElement == null)
                return;
            var touchPoint = e.GetTouchPoint(uiElement);
            startTouch.Y = touchPoint.Position.Y;
            startTouch.X = touchPoint.Position.X;

            // Offsets are saved so each move scrolls relative to the position at touch-down.
            startOffset.X = sv.HorizontalOffset;
            startOffset.Y = sv.VerticalOffset;


            // Touch capture keeps move and up events arriving at the sender after the finger
            // leaves it.
            uiElement.CaptureTouch(e.TouchDevice);
        }

        private void sv_TouchMove(object sender, TouchEventArgs e) {
            var point = e.GetTouchPoint(this);

            deltaTouch = new Point(startTouch.X - point.Position.X,
                                          startTouch.Y - point.Position.Y);

            // Scrolling starts only once either axis reaches the threshold; a delta of (4, 9) is
            // ignored.
            if (Math.Abs(deltaTouch.X) < PixelsToMoveToBeConsideredScroll && Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                return;

            // Vertical travel is tripled: with a start offset of 50 and the finger moved up 20,
            // the target offset is 110.
            Double scrollToY = startOffset.Y + deltaTouch.Y * 3;



            // A tile whose ModeVisibility is not Collapsed blocks scrolling for the whole touch.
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



    }
}
