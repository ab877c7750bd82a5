using System.Collections.Generic;
using RetroUIStart.Views;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Where NavView stands among the Start Menu folders. Going back goes up to the parent folder
    /// that NavItemView set on each child it built.
    /// </summary>
    public class Navigator
    {
        /// <summary>
        /// The locations left by going back; a newly opened folder clears them.
        /// </summary>
        public Stack<NavItemView> Myfuturelocations = new Stack<NavItemView>();

        public NavItemView CurrentLocation { get; set; }

        public bool CanGoBack()
        {
            return CurrentLocation != null && CurrentLocation.MyParent != null;
        }

        public NavItemView GetPreviousLocation()
        {
            Myfuturelocations.Push(CurrentLocation);
            return CurrentLocation.MyParent;
        }
    }
}
