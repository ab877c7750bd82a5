using RetroUIStart.Models;

namespace RetroUIStart.ViewModels;

public static class NavTreeRootItemUtils
{
    /// <summary>
    /// 0 gives the merged Start Menu Programs folders; any other number the empty root.
    /// </summary>
    public static NavTreeItem ReturnRootItem(int rootNumber, bool includeFileChildren)
    {
        if (rootNumber == 0)
        {
            return new StartMenuRootItem { IncludeFileChildren = includeFileChildren };
        }

        return new RootNode();
    }
}
