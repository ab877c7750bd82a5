namespace RetroUIStart.Views
{
    /// <summary>
    /// A tile of the tablet buttons, shown by the list of Win7TabletView that hit-tests it.
    /// </summary>
    public partial class Win7PinnedTabletButtonView : Win7TabletButtonBase
    {
        public Win7PinnedTabletButtonView()
        {
            InitializeComponent();
        }
    }
}
