using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PixelLab.Wpf;
using RetroUIStart.Helpers;
using RetroUIStart.ViewModels;
using RetroUISettings;

namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for Win7TabletView.xaml
    /// </summary>
    public partial class Win7TabletView : UserControl
    {
        #region Private member fields

        // The distance the mouse has to travel horizontally or vertically before it is 
        // to be considered a scroll instead of a click. We need this because on Win7, 
        // if you press your finger *slightly* and and scroll, it won't register as if it 
        // were on Win8. So to normalize things, we will simply say if the user moves the 
        // finger this many pixels, it's to be considered a scroll.
        private const double PixelsToMoveToBeConsideredScroll = 15;

        // Keep track of the start point and scroll offset so touch
        // movement can scroll the view
        private Point deltaTouch;
        /// <summary>
        /// Set on every left press and every touch down, and read on release and touch move; a
        /// press outside the scroll viewer sets it to null.
        /// </summary>
        private Win7PinnedTabletButtonView pinnedbutton;
        private Point startOffset;
        private Point startTouch;

        #endregion Private member fields

        public Win7TabletView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Handles the ReorderRequested event of the pinned items ListBox.
        /// </summary>
        private void pinnedgrid_ReorderRequested(object sender, ReorderEventArgs e)
        {
            if (App.rvm.EditMode == true)
            {
                // Reordering acts on the view model's button collection rather than the list box
                // items, so the bound list follows the collection's Move.
                var tvApps = App.rvm.TabletViewApps.Buttons;

                var lb = (ReorderListBox)e.OriginalSource;

                // Both containers are mapped back to their data items so their positions can be
                // looked up in the source collection.
                var itemMoved = (PinnedButtonViewModel)lb.ItemContainerGenerator.ItemFromContainer(e.ItemContainer);
                var itemReplaced = (PinnedButtonViewModel)lb.ItemContainerGenerator.ItemFromContainer(e.ToContainer);

                // The target index is the slot of the item dropped onto, so Move shifts the moved
                // item into that position and slides the rest along.
                int index = tvApps.IndexOf(itemMoved);
                int newIndex = tvApps.IndexOf(itemReplaced);

                tvApps.Move(index, newIndex);
                // Called after the in-memory Move, so it runs once the collection already has the
                // new order.
                App.rvm.MoveTVButton();
            }
        }

        #region Mouse Handling Region

        /// <summary>
        ///     Stores the pinned button under the mouse and captures the mouse
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A press starts a new gesture: a press outside the scroll viewer finds no tile, and a
            // mouse press keeps no travel from an earlier touch scroll.
            pinnedbutton = null;
            if (e.StylusDevice == null)
                deltaTouch = new Point();
            if (sv.IsMouseOver)
            {
                // Find the pinned button that the mouse is over
                pinnedbutton = TreeHelper.TryFindFromPoint<Win7PinnedTabletButtonView>(this, e.GetPosition(this));

                if (pinnedbutton != null)
                {
                    // The mouse is captured only for the "AddBlank" tile or for tiles whose
                    // edit-mode element is collapsed, so release still arrives here if the pointer
                    // leaves the tile.
                    if (pinnedbutton.Action == "AddBlank" || pinnedbutton.ModeVisibility == Visibility.Collapsed)
                    {
                        CaptureMouse();
                    }
                }
            }
            // This override handles the left-button preview but forwards to the general mouse-down
            // base method.
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        ///     Handles preview mouse left button up event and launching app from release of the pinned button touched on.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
                ReleaseMouseCapture();

            if (pinnedbutton != null)
            {
                if (pinnedbutton.Action == "AddBlank")
                {
                    // deltaTouch is updated by touch moves and reset by each press, so only a touch
                    // drag of 15 or more pixels suppresses this launch.
                    if (Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                    {
                        AppLauncher.LaunchApp(pinnedbutton.Action);
                    }
                }
                else if (!pinnedbutton.Action.StartsWith("{") &&
                         pinnedbutton.ModeVisibility == Visibility.Collapsed &&
                         Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                {
                    AppLauncher.LaunchApp(pinnedbutton.Action);

                    var win = (MainWindow) Window.GetWindow(this);
                    if (win != null)
                    {
                        // The counter is incremented only for the student version, and the menu is
                        // hidden only after a launch from a regular tile.
                        if (win.isStudentVersion)
                        {
                            win.myretrolytics.C1004 += 1;
                        }
                        win.HideMe();
                    }
                }
            }
            base.OnPreviewMouseUp(e);
        }

        #endregion Mouse Handling Region

        #region ScrollViewer Touch Events

        /// <summary>
        ///     Handles the touch down event of the ScrollViewer
        /// </summary>
        private void sv_TouchDown(object sender, TouchEventArgs e)
        {
            // The touch handlers are attached to the user control itself, so the sender is
            // normally this control.
            var uc = sender as FrameworkElement;

            // Find the pinned button that the touch is over
            pinnedbutton = TreeHelper.TryFindFromTouchPoint<Win7PinnedTabletButtonView>(this, e.GetTouchPoint(uc));
            // Each touch starts with no travel, so a tap after a scroll still launches.
            deltaTouch = new Point();

            // Remember the original scroll vector
            if (uc == null) return;
            var tp = e.GetTouchPoint(uc);
            startTouch.Y = tp.Position.Y;
            startTouch.X = tp.Position.X;
            // The scroll offset is taken at touch down so each move computes an absolute offset
            // from that origin instead of accumulating steps.
            startOffset.X = sv.HorizontalOffset;
            startOffset.Y = sv.VerticalOffset;

            uc.CaptureTouch(e.TouchDevice);
        }

        /// <summary>
        ///     Handles the touch down move event of the ScrollViewer
        /// </summary>
        private void sv_TouchMove(object sender, TouchEventArgs e)
        {
            // Retrieve the current touch point
            TouchPoint tp = e.GetTouchPoint(this);

            // This is start minus current position, so dragging the finger upward gives a positive
            // Y and scrolls down.
            deltaTouch = new Point(startTouch.X - tp.Position.X,
                startTouch.Y - tp.Position.Y);

            // Movement under 15 pixels on both axes counts as a tap, so nothing scrolls; for
            // example, a move of 10 right and 12 up is ignored.
            if (Math.Abs(deltaTouch.X) < PixelsToMoveToBeConsideredScroll &&
                Math.Abs(deltaTouch.Y) < PixelsToMoveToBeConsideredScroll)
                return;

            // Scroll accordingly if a pinned button is not pressed
            double newScrollY = startOffset.Y + (deltaTouch.Y*2);
            // Dragging that starts on a tile scrolls only while its edit-mode element is
            // collapsed, leaving edit-mode drags to the reorder list.
            if (pinnedbutton != null)
            {
                if (pinnedbutton.ModeVisibility == Visibility.Collapsed)
                {
                    sv.ScrollToVerticalOffset(newScrollY);
                }
            }
            else
            {
                sv.ScrollToVerticalOffset(newScrollY);
            }
        }

        /// <summary>
        ///     Handles the touch up event of the ScrollViewer
        /// </summary>
        private void sv_TouchUp(object sender, TouchEventArgs e)
        {
            // This is necessary!
            // If the parent window doesn't handle touch end, the scrollviewer's pointer will
            // stick and mouse over will screw up.
            e.Handled = true;
        }

        #endregion ScrollViewer Touch Events

        #region Edit Mode Toggled via Right-Click

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (App.Settings.IsLocked == false)
            {
                App.rvm.SetEditMode();
            }
        }

        #endregion Edit Mode Toggled via Right-Click
    }
}
