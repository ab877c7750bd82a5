// Stand-in for the outside library PixelLab.Wpf, which no package registry serves. Written from its
// callers in RetroUIStart: a list box on which the user drags one item onto another. It only reports
// the drop through ReorderRequested; the handlers move the items.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PixelLab.Wpf
{
    public delegate void ReorderEventHandler(object sender, ReorderEventArgs e);

    /// <summary>
    /// Raised when a dragged item container is dropped on another one of the same list.
    /// </summary>
    public class ReorderEventArgs : RoutedEventArgs
    {
        public ReorderEventArgs(RoutedEvent routedEvent, object source, ListBoxItem itemContainer, ListBoxItem toContainer)
            : base(routedEvent, source)
        {
            ItemContainer = itemContainer;
            ToContainer = toContainer;
        }

        /// <summary>The container of the item that was dragged.</summary>
        public ListBoxItem ItemContainer { get; private set; }

        /// <summary>The container it was dropped on.</summary>
        public ListBoxItem ToContainer { get; private set; }
    }

    public class ReorderListBox : ListBox
    {
        public static readonly RoutedEvent ReorderRequestedEvent = EventManager.RegisterRoutedEvent(
            "ReorderRequested", RoutingStrategy.Bubble, typeof(ReorderEventHandler), typeof(ReorderListBox));

        private ListBoxItem _dragged;
        private Point _start;

        public ReorderListBox()
        {
            AllowDrop = true;
        }

        public event ReorderEventHandler ReorderRequested
        {
            add { AddHandler(ReorderRequestedEvent, value); }
            remove { RemoveHandler(ReorderRequestedEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _dragged = ContainerFrom(e.OriginalSource as DependencyObject);
            _start = e.GetPosition(this);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_dragged == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var delta = e.GetPosition(this) - _start;
            if (System.Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            var dragged = _dragged;
            _dragged = null;
            DragDrop.DoDragDrop(dragged, new DataObject(typeof(ListBoxItem), dragged), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(typeof(ListBoxItem)) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
            base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var from = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
            var to = ContainerFrom(e.OriginalSource as DependencyObject);
            if (from == null || to == null || from == to || ItemsControl.ItemsControlFromItemContainer(from) != this)
            {
                return;
            }
            e.Handled = true;
            RaiseEvent(new ReorderEventArgs(ReorderRequestedEvent, this, from, to));
        }

        /// <summary>
        /// The item container of this list that holds the element, or null.
        /// </summary>
        private ListBoxItem ContainerFrom(DependencyObject element)
        {
            while (element != null && element != this)
            {
                if (element is ListBoxItem item && ItemsControl.ItemsControlFromItemContainer(item) == this)
                {
                    return item;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
