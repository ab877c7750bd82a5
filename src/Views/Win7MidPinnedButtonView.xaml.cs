namespace RetroUIStart.Views
{
    /// <summary>
    /// A tile of the tablet buttons, shown by the list of Win7MidTabletView that hit-tests it.
    /// </summary>
    public partial class Win7MidPinnedButtonView : Win7TabletButtonBase
    {
        public Win7MidPinnedButtonView()
        {
            InitializeComponent();
        }
    }
}
