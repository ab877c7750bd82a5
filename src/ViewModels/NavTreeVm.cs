using System.Collections.ObjectModel;

using RetroUIStart.Models;

namespace RetroUIStart.ViewModels;

public class NavTreeVm : ViewModelBase
{
    /// <summary>
    /// Selects which root is built; it is also kept so that a reload without arguments can rebuild
    /// the same tree.
    /// </summary>
    private int _rootNr;
    private ObservableCollection<INavTreeItem> _rootChildren = [];
    private string _treeName = "";

    /// <summary>
    /// Builds the tree for the given root number straight away, so the children are ready before
    /// the first binding.
    /// </summary>
    public NavTreeVm(int pRootNumber = 0, bool pIncludeFileChildren = true)
    {
        RootNr = pRootNumber;
        var rootFolder = NavTreeRootItemUtils.ReturnRootItem(pRootNumber, pIncludeFileChildren);
        TreeName = rootFolder.FriendlyName;

        // clean up anything currently displayed
        foreach (INavTreeItem treeItem in RootChildren)
        {
            treeItem.DeleteChildren();
        }
        RootChildren.Clear();

        foreach (var item in rootFolder.Children)
        {
            RootChildren.Add(item);
        }
    }

    public NavTreeVm(int rootNumber) : this(rootNumber, true) { }

    public NavTreeVm() : this(0) { }

    public string TreeName
    {
        get => _treeName;
        set => SetProperty(ref _treeName, value);
    }

    /// <summary>
    /// For UI binding (without binding path sub-elements) - RootNr has to be a property
    /// </summary>
    public int RootNr
    {
        get => _rootNr;
        set => SetProperty(ref _rootNr, value);
    }

    public ObservableCollection<INavTreeItem> RootChildren
    {
        get => _rootChildren;
        set => SetProperty(ref _rootChildren, value);
    }

    /// <summary>
    /// Rebuilds NavTree based on values passed or RootNr value
    /// Two uses:
    ///   1) Opening Links from Library
    ///   2) Reloading tree for refresh requested by Main Tree Context Menu
    /// </summary>
    /// <param name="pRootNr">if -1, then ignore param and use RootNr property</param>
    /// <param name="pIncludeFileChildren"></param>
    public void RebuildTree(int pRootNr = -1, bool pIncludeFileChildren = true)
    {
        // Remember which folders are currently expanded and return Paths in a List of strings
        var nodesListToExpand = NavTreeUtils.TakeSnapshot(_rootChildren);

        // clean up anything currently displayed
        foreach (INavTreeItem treeItem in _rootChildren)
        {
            treeItem.DeleteChildren();
        }
        _rootChildren.Clear();

        // assume pRootNr = -1 which means Reload existing tree and ignore pRootNr pass value
        if (pRootNr != -1)
        {
            RootNr = pRootNr;
        }

        var rootFolder = NavTreeRootItemUtils.ReturnRootItem(RootNr, pIncludeFileChildren);
        // pRootNr == -1 means data for the tree is sourced from existing data
        // and the TreeName is kept as it is
        if (pRootNr != -1)
        {
            TreeName = rootFolder.FriendlyName;
        }

        foreach (var item in rootFolder.Children)
        {
            RootChildren.Add(item);
        }

        // The expansion is re-applied to the freshly built root, so folders open before the
        // rebuild stay open wherever their paths still exist.
        NavTreeUtils.ExpandSnapShotItems(nodesListToExpand, rootFolder);
    }

    /// <summary>
    /// Rebuilds NavTree using the existing RootNr value
    /// </summary>
    public void ReloadTree()
    {
        RebuildTree();
    }
}
