/*
 * A leaf node of the tree for one file: its icon comes from a 16-pixel lookup with a second lookup
 * as fallback, and it has no children.
 */
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace RetroUIStart.Models
{
    /// <summary>
    /// Represents the file
    /// </summary>
    public class FileItem : NavTreeItem
    {
        #region Constructors

 

        public override ImageSource GetMyIcon()
        {
            MIcon = Helpers.IconHelper.GetIcon(FullPathName, 16)
                    ?? Helpers.GetIconFn.GetIconDll(FullPathName);
            return MIcon;
        }

        #endregion // Constructors

        #region Public Methods

        public override ObservableCollection<INavTreeItem> GetMyChildren()
        {
            // The empty collection is non-null, so the base Children getter caches it after the
            // first call.
            return new ObservableCollection<INavTreeItem>();
        }



        #endregion // Public Methods
    }
}
