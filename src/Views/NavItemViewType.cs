namespace RetroUIStart.Views
{
    /// <summary>
    /// What a NavItemView stands for: a folder opens in place, a file is launched.
    /// </summary>
    public enum NavItemViewType
    {
        Folder = 0,
        File = 1
    }
}
