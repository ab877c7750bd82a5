using RetroUIStart.Models;

namespace RetroUIStart.ViewModels;

/// <summary>
/// A library as LibrariesButtonView shows it; the view binds these properties two-way.
/// </summary>
public class LibraryFolderViewModel : ViewModelBase
{
    private string _action;
    private string _description;
    private bool _isPinned;

    public LibraryFolderViewModel(LibraryFolder folder, RetroUIData data)
    {
        Folder = folder;
        RetroUIData = data;
        // The fields start from the folder, as PinnedButtonViewModel starts from its button.
        _description = folder.Name;
        _action = folder.Path;
        _isPinned = folder.IsPinned;
    }

    public LibraryFolder Folder { get; set; }
    public RetroUIData RetroUIData { get; set; }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public string Action
    {
        get => _action;
        set => SetProperty(ref _action, value);
    }

    public bool IsPinned
    {
        get => _isPinned;
        set => SetProperty(ref _isPinned, value);
    }
}
