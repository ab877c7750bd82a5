using RetroUIStart.Models;

namespace RetroUIStart.ViewModels;

/// <summary>
/// A drive, or the Computer entry, as ComputerDriveView shows it; the view binds these
/// properties two-way.
/// </summary>
public class ComputerDrivesViewModel : ViewModelBase
{
    private string _action;
    private string _description;
    private string _driveType;
    private int _driveTypeID;
    private bool _isPinned;

    public ComputerDrivesViewModel(LocalDrive drive, RetroUIData data)
    {
        Drive = drive;
        RetroUIData = data;
        // The fields start from the drive, as PinnedButtonViewModel starts from its button.
        _description = drive.Name;
        _action = drive.Path;
        _driveType = drive.DriveType;
        _driveTypeID = drive.DriveTypeID;
    }

    public LocalDrive Drive { get; set; }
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

    public string DriveType
    {
        get => _driveType;
        set => SetProperty(ref _driveType, value);
    }

    public int DriveTypeID
    {
        get => _driveTypeID;
        set => SetProperty(ref _driveTypeID, value);
    }

    public bool IsPinned
    {
        get => _isPinned;
        set => SetProperty(ref _isPinned, value);
    }
}
