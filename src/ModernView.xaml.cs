using System.Windows.Controls;

namespace RetroUIStart
{
    /// <summary>
    /// The modern start screen: the pinned list, the Start Menu's programs as pages, the
    /// libraries, the drives and the power buttons.
    /// </summary>
    public partial class ModernView : UserControl
    {
        public ModernView()
        {
            InitializeComponent();
        }
    }
}
