namespace RetroUIStart.Views
{
    /// <summary>
    /// Interaction logic for LibrariesView.xaml
    /// </summary>
    public partial class LibrariesView
    {
        /// <summary>
        /// Only loads the XAML. This panel has no handlers of its own.
        /// </summary>
        public LibrariesView()
        {
            this.InitializeComponent();
        }
    }
}
