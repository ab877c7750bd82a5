using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Finds the element of a given type under a mouse or touch position.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// Hit-tests reference at point (relative to reference) and returns the nearest T at or
        /// above the element hit in the visual tree, or null.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            HitTestResult result = VisualTreeHelper.HitTest(reference, point);
            if (result == null)
            {
                return null;
            }

            DependencyObject current = result.VisualHit;
            while (current != null && !(current is T))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }

        /// <summary>
        /// Touch variant of TryFindFromPoint, using the touch point's position.
        /// </summary>
        public static T TryFindFromTouchPoint<T>(UIElement reference, TouchPoint touchPoint) where T : DependencyObject
        {
            return TryFindFromPoint<T>(reference, touchPoint.Position);
        }
    }
}
