using System.Collections.ObjectModel;

namespace RetroUIStart.Models
{
    /// <summary>
    /// A node of the programs tree, as the tree view model and its snapshot walk it.
    /// </summary>
    public interface INavTreeItem
    {
        string FriendlyName { get; set; }
        string FullPathName { get; set; }
        bool IsExpanded { get; set; }
        ObservableCollection<INavTreeItem> Children { get; set; }
        void DeleteChildren();
    }
}
