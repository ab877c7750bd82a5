namespace RetroUIStart.ViewModels
{
    /// <summary>
    /// The tiles of the tablet views: the same pinned buttons, kept in their own list and order.
    /// </summary>
    public class TabletViewAppsViewModel : PinnedAppsViewModel
    {
        public TabletViewAppsViewModel(RetroUIData retrouidata) : base(retrouidata)
        {
        }
    }
}
