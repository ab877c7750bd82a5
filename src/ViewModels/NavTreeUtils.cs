using System.Collections.Generic;
using System.Collections.ObjectModel;

using RetroUIStart.Models;

namespace RetroUIStart.ViewModels;

/// <summary>
/// Keeps the expanded folders of the programs tree across a rebuild.
/// </summary>
public static class NavTreeUtils
{
    /// <summary>
    /// The FullPathName of every expanded item, walking only into expanded items, whose children
    /// the tree has already loaded.
    /// </summary>
    public static List<string> TakeSnapshot(ObservableCollection<INavTreeItem> rootChildren)
    {
        var snapshot = new List<string>();
        AddExpanded(rootChildren, snapshot);
        return snapshot;
    }

    /// <summary>
    /// Expands again the items under root whose path is in the snapshot, walking down through
    /// those; a path that is gone is skipped.
    /// </summary>
    public static void ExpandSnapShotItems(List<string> snapshot, INavTreeItem root)
    {
        foreach (var item in root.Children)
        {
            if (snapshot.Contains(item.FullPathName))
            {
                item.IsExpanded = true;
                ExpandSnapShotItems(snapshot, item);
            }
        }
    }

    private static void AddExpanded(IEnumerable<INavTreeItem> items, List<string> snapshot)
    {
        foreach (var item in items)
        {
            if (item.IsExpanded)
            {
                snapshot.Add(item.FullPathName);
                AddExpanded(item.Children, snapshot);
            }
        }
    }
}
