/*
 * A tree node with no icon and no children; each icon request clears any cached icon.
 */
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace RetroUIStart.Models
{
    public class RootNode : NavTreeItem
    {
        public override ImageSource GetMyIcon()
        {
            MIcon = null;
            return null;
        }

        public override ObservableCollection<INavTreeItem> GetMyChildren()
        {
            return new ObservableCollection<INavTreeItem>();
        }
    }
}
