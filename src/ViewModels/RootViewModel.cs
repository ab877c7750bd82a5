/*
 * Loads the saved start-menu data for a language into Mydata and builds from it four view models:
 * pinned apps, tablet tiles, library folders and computer drives. Each pinned button exists once
 * in Mydata.PinButtons and as separate view models in PinnedApps.Buttons and
 * TabletViewApps.Buttons, so every add, remove or move must touch all the lists that hold it.
 * After a tablet list change, MoveTVButton writes each tile's index back to the model's
 * TVPosition, and the next load sorts by that value. Edit mode adds a temporary "AddBlank" tile
 * and drops it again before saving. The appearance properties keep no state of their own: they
 * read and write Mydata and raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using RetroUIStart.Helpers;
using RetroUIStart.Models;

using Windows.Management.Deployment;

namespace RetroUIStart.ViewModels;

/// <summary>
/// Mydata is the shared model; the view-model collections are filled from it in the constructor and
/// are kept in step with it by the methods below.
/// </summary>
public class RootViewModel : ViewModelBase
{
    /// <summary>
    /// True between the two calls of SetEditMode; while it is true, the "AddBlank" tile sits in the
    /// tablet list and in Mydata.PinButtons.
    /// </summary>
    public bool EditMode;
    public LibrariesViewModel Libraries;
    public ComputerViewModel MyComputer;
    /// <summary>
    /// Backing field for Win7BorderSize, which the ButtonSize setter keeps two units below the
    /// button size.
    /// </summary>
    public double Mybordersize;
    public double Mybuttonsize;
    public RetroUIData Mydata;
    public double Myiconsize;
    public PinnedAppsViewModel PinnedApps;
    public TabletViewAppsViewModel TabletViewApps;
    private PackageManager _pm;
    public int theme;

    /// <summary>
    /// Builds the tablet tiles at 256-pixel icon size. Each pinned button takes one of four paths:
    /// a local drive, a store app ("metroID:" prefix), a blank placeholder ("{" prefix) or any
    /// other path.
    /// </summary>
    private void AddTabletApps()
    {
        if (_pm == null)
        {
            _pm = new PackageManager();
        }

        // Sorts by the TVPosition that MoveTVButton stored. LINQ OrderBy is stable, so buttons
        // with equal positions keep their stored order.
        var pinnedButtonsList = Mydata.PinButtons.OrderBy(p => p.TVPosition);

        foreach (var pb in pinnedButtonsList)
        {
            // If the action is a drive path, the icon comes from the drive type and not from the
            // path.
            var ldrive = Mydata.FindLocalDriveByPath(pb.Action);
            if (ldrive != null)
            {
                TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
                {
                    Name = pb.Title,
                    ISource = IconHelper.GetIcon(ldrive.DriveTypeID),
                    Action = pb.Action
                });
            }
            else
            {
                // Store-app actions hold the app name after the 8-character prefix. For example,
                // "metroID:Calc" gives "Calc" at Substring(8).
                if (pb.Action.StartsWith("metroID:"))
                {
                    // Cached icon data is used only if the image file still exists and a tile
                    // colour is set. Because AddPinnedApps runs first and may already have filled
                    // these fields, a button can take this branch on the same load.
                    if (File.Exists(pb.IconPath) && pb.IconBG != null)
                    {
                        TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = pb.Icon,
                            Action = pb.Action,
                            IconBG = pb.IconBG,
                            IconPath = pb.IconPath
                        });
                    }
                    else
                    {
                        // Looks up the app's picture and colour and writes them back into the
                        // model button, so the next Save stores them.
                        var desiredWidth = 256;
                        var appName = pb.Action.Substring(8);
                        var iconPath = MetroAppHelper.GetMetroAppPicturePath(appName);
                        pb.IconPath = MetroAppHelper.GetMetroAppPicturePath(appName);
                        pb.Icon = IconHelper.GetIcon(iconPath, iconsize: desiredWidth);
                        pb.IconBG = MetroAppHelper.GetMetroAppColor(appName);
                        TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = pb.Icon,
                            Action = pb.Action,
                            IconBG = pb.IconBG,
                            IconPath = pb.IconPath
                        });
                    }
                }
                else
                {
                    // Blank placeholders load hidden. SetEditMode makes them visible only while
                    // edit mode is on.
                    if (pb.Action.StartsWith("{"))
                    {
                        TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = IconHelper.GetIcon(pb.Action, iconsize: 256),
                            Action = pb.Action,
                            ButtonVisibility = Visibility.Hidden,
                        });
                    }
                    else
                    {
                        // Any other action is treated as a file or folder path, and its icon is
                        // taken from that path.
                        TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = IconHelper.GetIcon(pb.Action, iconsize: 256),
                            Action = pb.Action
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends the "AddBlank" sentinel tile to the end of the tablet list and to Mydata.PinButtons.
    /// It is not added to PinnedApps. RemoveBlankButton finds it again by that fixed action string,
    /// so only one such tile is expected at a time.
    /// </summary>
    public void AddBlankButton()
    {
        var pb = new PinnedButton
        {
            Action = "AddBlank",
            Title = "Add Blank",
        };

        TabletViewApps.Buttons.Add(new PinnedButtonViewModel(pb, Mydata)
        {
            Name = pb.Title,
            ISource = new BitmapImage(new Uri(@"Resources\add.png", UriKind.RelativeOrAbsolute)),
            Action = pb.Action
        });
        Mydata.PinButtons.Add(pb);
    }

    public void RemoveBlankButton()
    {
        // Only the first tablet tile whose action matches is removed.
        TabletViewApps.Buttons.Remove(FindTabletButtonByAction("AddBlank"));
        Mydata.PinButtons.Remove(Mydata.FindPinnedButtonByAction("AddBlank"));
    }

    /// <summary>
    /// Rebuilds the library view models. A folder counts as pinned when a PinnedApps button has its
    /// path as action, and the flag is written into both the model and the view model. It has to
    /// run after AddPinnedApps, or no folder would be found pinned.
    /// </summary>
    private void AddLibraryFolders()
    {
        foreach (var libfolder in Mydata.LibraryFolders)
        {
            var pin = FindPinnedButtonByAction(libfolder.Path);

            if (pin != null)
            {
                libfolder.IsPinned = true;
                Libraries.Folders.Add(new LibraryFolderViewModel(libfolder, Mydata)
                {
                    Description = libfolder.Name,
                    Action = libfolder.Path,
                    IsPinned = true
                });
            }
            else
            {
                libfolder.IsPinned = false;
                Libraries.Folders.Add(new LibraryFolderViewModel(libfolder, Mydata)
                {
                    Description = libfolder.Name,
                    Action = libfolder.Path,
                    IsPinned = false
                });
            }
        }
    }

    // Add local drives and their capacity bar
    public void AddComputerDrives()
    {
        // Adding "Computer" root item to local drives
        // Important: this root item has to have a DriveTypeID = 5 for the context menu to work
        var compdrivenode = new LocalDrive
        {
            Name = App.languages.CurrentLanguage["COMPUTER"],
            Path = "Computer"
        };

        // The synthetic "Computer" root is pinned when some pinned button's action is the literal
        // string "Computer".
        var pin = FindPinnedButtonByAction(compdrivenode.Path);

        if (pin != null)
        {
            // The two branches differ only in IsPinned. DriveTypeID 5 is set on the view model
            // itself, as the comment above requires.
            MyComputer.Drives.Add(new ComputerDrivesViewModel(compdrivenode, Mydata)
            {
                Description = compdrivenode.Name,
                Action = compdrivenode.Path,
                DriveTypeID = 5,
                IsPinned = true
            });
        }
        else
        {
            MyComputer.Drives.Add(new ComputerDrivesViewModel(compdrivenode, Mydata)
            {
                Description = compdrivenode.Name,
                Action = compdrivenode.Path,
                DriveTypeID = 5,
                IsPinned = false
            });
        }

        // Real drives follow the root item, in the order that Mydata.LocalDrives holds them.
        foreach (var localdrive in Mydata.LocalDrives)
        {
            // localdrive picture has already been bound at this point

            var drivePin = FindPinnedButtonByAction(localdrive.Path);

            if (drivePin != null)
            {
                MyComputer.Drives.Add(new ComputerDrivesViewModel(localdrive, Mydata)
                {
                    Description = localdrive.Name,
                    Action = localdrive.Path,
                    DriveType = localdrive.DriveType,
                    IsPinned = true
                });
            }
            else
            {
                MyComputer.Drives.Add(new ComputerDrivesViewModel(localdrive, Mydata)
                {
                    Description = localdrive.Name,
                    Action = localdrive.Path,
                    DriveType = localdrive.DriveType,
                    IsPinned = false
                });
            }
        }
    }

    /// <summary>
    /// Empties both drive lists without reloading them, unlike RefreshComputerDrives.
    /// </summary>
    public void ClearComputerDrives()
    {
        Mydata.LocalDrives.Clear();
        MyComputer.Drives.Clear();
    }

    // If a device is connected or disconnected
    public void RefreshComputerDrives()
    {
        // Both lists are cleared before reloading. AddComputerDrives adds the "Computer" root each
        // time, so without the clear a second root and repeated drives would appear.
        Mydata.LocalDrives.Clear();
        MyComputer.Drives.Clear();
        Mydata.GetLocalDrives();
        AddComputerDrives();
    }

    /// <summary>
    /// Reloads the library folders from the model and recomputes their pinned flags against the
    /// current PinnedApps.
    /// </summary>
    public void RefreshLibraries()
    {
        Mydata.LibraryFolders.Clear();
        Libraries.Folders.Clear();
        Mydata.GetLibraryFolders();
        AddLibraryFolders();
    }

    /// <summary>
    /// Puts a new pin at the front of the pinned list, the tablet list and the model, with one
    /// separate view model for each view. A stored Icon is shared by both views; without one, icons
    /// are built from the action at 32 and 256 pixels.
    /// </summary>
    public void AddPinnedButton(PinnedButton button)
    {
        if (button.Icon != null)
        {
            PinnedApps.Buttons.Insert(0, new PinnedButtonViewModel(button, Mydata)
            {
                Name = button.Title,
                ISource = button.Icon,
                Action = button.Action,
                IconBG = button.IconBG,
                IconPath = button.IconPath
            });

            TabletViewApps.Buttons.Insert(0, new PinnedButtonViewModel(button, Mydata)
            {
                Name = button.Title,
                ISource = button.Icon,
                Action = button.Action,
                IconBG = button.IconBG,
                IconPath = button.IconPath
            });
        }
        else
        {
            PinnedApps.Buttons.Insert(0, new PinnedButtonViewModel(button, Mydata)
            {
                Name = button.Title,
                ISource = IconHelper.GetIcon(button.Action, iconsize: 32),
                Action = button.Action
            });

            TabletViewApps.Buttons.Insert(0, new PinnedButtonViewModel(button, Mydata)
            {
                Name = button.Title,
                ISource = IconHelper.GetIcon(button.Action, iconsize: 256),
                Action = button.Action
            });
        }

        // The model insert must come before MoveTVButton, which finds model buttons by action. For
        // example, if the tablet held positions 0,1,2, the new tile takes 0 and the old ones
        // become 1,2,3.
        Mydata.PinButtons.Insert(0, button);
        MoveTVButton();
    }

    /// <summary>
    /// Adds an empty placeholder tile at the end of the tablet list only. Its action "{" + GUID +
    /// "}" is unique, so later lookups by action find this exact tile, and the "{" prefix is what
    /// marks it as a placeholder elsewhere.
    /// </summary>
    public void InsertBlankButton()
    {
        // TVPosition is the count before the insert, which is the index the tile gets. For
        // example, with 5 tiles it gets position 5.
        var pb = new PinnedButton
        {
            Action = "{" + Guid.NewGuid() + "}",
            Title = "",
            TVPosition = TabletViewApps.Buttons.Count
        };

        TabletViewApps.Buttons.Insert(TabletViewApps.Buttons.Count, new PinnedButtonViewModel(pb, Mydata)
        {
            Name = pb.Title,
            ISource = IconHelper.GetIcon(pb.Action, iconsize: 256),
            Action = pb.Action,
            ModeVisibility = Visibility.Visible,
            ButtonVisibility = Visibility.Visible
        });
        // Stored in the model so it persists. AddPinnedApps skips "{" actions on reload, so it
        // never shows in the pinned list.
        Mydata.PinButtons.Add(pb);
    }

    /// <summary>
    /// Unpins the action everywhere. It clears IsPinned on a matching library folder or drive
    /// entry, removes both button view models, renumbers the tablet positions and finally drops the
    /// model button.
    /// </summary>
    public void RemovePinnedButton(string action)
    {
        // Restoring IsPinned to false for Libraries or Computer
        var lfolder = FindLibraryButtonByAction(action);

        if (lfolder != null)
        {
            lfolder.IsPinned = false;
        }

        var ldrive = FindLocalDriveButtonByAction(action);

        if (ldrive != null)
        {
            ldrive.IsPinned = false;
        }

        PinnedApps.Buttons.Remove(FindPinnedButtonByAction(action));
        TabletViewApps.Buttons.Remove(FindTabletButtonByAction(action));
        // Renumbering runs after the tile has left the tablet list, so the remaining tiles close
        // the gap, for example 0,2,3 become 0,1,2.
        MoveTVButton();
        var pb = Mydata.FindPinnedButtonByAction(action);
        Mydata.PinButtons.Remove(pb);
    }

    /// <summary>
    /// Linear search with exact, case-sensitive comparison. As it walks, it rewrites each visited
    /// button's Action with environment variables expanded, for example a "%WINDIR%" path becomes
    /// the full path. The caller must therefore pass the expanded form, and buttons after the first
    /// match are left unexpanded.
    /// </summary>
    public PinnedButtonViewModel FindPinnedButtonByAction(string action)
    {
        foreach (var pb in PinnedApps.Buttons)
        {
            if (pb.Action.Contains("%"))
            {
                pb.Action = Environment.ExpandEnvironmentVariables(pb.Action);
            }

            if (pb.Action == action)
            {
                return pb;
            }
        }

        return null;
    }


    /// <summary>
    /// Same search and in-place expansion as FindPinnedButtonByAction, but over the tablet tiles.
    /// </summary>
    public PinnedButtonViewModel FindTabletButtonByAction(string action)
    {
        foreach (var pb in TabletViewApps.Buttons)
        {
            if (pb.Action.Contains("%"))
            {
                pb.Action = Environment.ExpandEnvironmentVariables(pb.Action);
            }

            if (pb.Action == action)
            {
                return pb;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search over library folders; matching folder actions are expanded in place.
    /// </summary>
    public LibraryFolderViewModel FindLibraryButtonByAction(string action)
    {
        foreach (var lfolder in Libraries.Folders)
        {
            if (lfolder.Action.Contains("%"))
            {
                lfolder.Action = Environment.ExpandEnvironmentVariables(lfolder.Action);
            }

            if (lfolder.Action == action)
            {
                return lfolder;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike the other finders, this one does not expand environment variables before comparing.
    /// </summary>
    public ComputerDrivesViewModel FindLocalDriveButtonByAction(string action)
    {
        return MyComputer.Drives.FirstOrDefault(cdvm => cdvm.Action == action);
    }

    /// <summary>
    /// Toggles edit mode and flips the edit visibility of every pinned and tablet button.
    /// </summary>
    public void SetEditMode()
    {
        // Leaving edit mode removes the blank button before saving, so the transient "AddBlank"
        // entry is not saved.
        if (EditMode)
        {
            EditMode = false;
            RemoveBlankButton();
            Save();
        }
        else
        {
            EditMode = true;
            AddBlankButton();
        }

        // Collapsed becomes Visible, and any other value becomes Collapsed.
        foreach (var pb in PinnedApps.Buttons)
        {
            pb.ModeVisibility = pb.ModeVisibility == Visibility.Collapsed
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        // A tablet tile is shown only if it was collapsed and is not the "AddBlank" tile, so that
        // tile always ends up Collapsed here. Placeholder tiles follow the mode: Visible in edit
        // mode and Hidden outside it.
        foreach (var pb in TabletViewApps.Buttons)
        {
            if (pb.ModeVisibility == Visibility.Collapsed && pb.Action != "AddBlank")
            {
                pb.ModeVisibility = Visibility.Visible;

                if (pb.Action.StartsWith("{"))
                {
                    pb.ButtonVisibility = Visibility.Visible;
                }
            }
            else
            {
                pb.ModeVisibility = Visibility.Collapsed;

                if (pb.Action.StartsWith("{"))
                {
                    pb.ButtonVisibility = Visibility.Hidden;
                }
            }
        }
    }

    /// <summary>
    /// Stores each tablet tile's current index as the TVPosition of its model button, so the
    /// ordering in AddTabletApps recreates this layout. IndexOf returns the first equal element,
    /// and tiles with no model match are skipped.
    /// </summary>
    public void MoveTVButton()
    {
        foreach (var pb in TabletViewApps.Buttons)
        {
            var tpb = Mydata.FindPinnedButtonByAction(pb.Action);

            if (tpb != null)
            {
                tpb.TVPosition = TabletViewApps.Buttons.IndexOf(pb);
            }
        }
    }

    /// <summary>
    /// Moves a button within Mydata.PinButtons only. If the target is not in the list, IndexOf
    /// gives -1 and index 0 is used instead, so the button goes to the front.
    /// </summary>
    public void MovePinnedButton(PinnedButton from, PinnedButton to)
    {
        var iFrom = Mydata.PinButtons.IndexOf(from);
        var iTo = Mydata.PinButtons.IndexOf(to);
        Mydata.ReorderPinnedButtons(iFrom, iTo >= 0 ? iTo : 0);
    }

    #region ViewModelProperties

    /// <summary>
    /// Default views over the collections, set once in the constructor. The refresh methods clear
    /// and refill those same collections, so the views stay valid.
    /// </summary>
    public ICollectionView PinButtons { get; private set; }
    public ICollectionView TabletButtons { get; private set; }
    public ICollectionView LocalDrives { get; private set; }
    public ICollectionView LibraryFolders { get; private set; }

    /// <summary>
    /// Tree-based computer
    /// </summary>
    public NavTreeVm SingleTree { get; set; }

    /// <summary>
    /// Backing field for SelectedPath. It stays null until the tree command sets it.
    /// </summary>
    private string _selectedPath;

    /// <summary>
    /// Value would be null unless a link was clicked on, so we need a method to reset it as required!
    /// </summary>
    private RelayCommand _selectedPathFromTreeCommand;
    /// <summary>
    /// Created on first read and reused after that. The parameter is cast with "as", so a
    /// non-string parameter sets SelectedPath to null.
    /// </summary>
    public ICommand SelectedPathFromTreeCommand
    {
        get
        {
            _selectedPathFromTreeCommand ??= new(x =>
            {
                SelectedPath = x as string;
            });
            return _selectedPathFromTreeCommand;
        }
    }

    public string SelectedPath
    {
        get { return _selectedPath; }
        set { SetProperty(ref _selectedPath, value); }
    }

    /// <summary>
    /// Setting a new size also sets the border to two units less on the view model and on Mydata.
    /// For example, 48 gives a border of 46. Debug.Print runs only in debug builds.
    /// </summary>
    public double ButtonSize
    {
        get { return Mybuttonsize; }
        set
        {
            if (Equals(value, Mybuttonsize))
            {
                return;
            }

            Mybuttonsize = value;
            Win7BorderSize = value - 2;
            Mydata.ButtonSize = value;
            Mydata.Win7BorderSize = value - 2;
            Debug.Print("ButtonsizeChanged to: {0}", value);
            RaisePropertyChanged("ButtonSize");
        }
    }

    /// <summary>
    /// Setting this directly updates only the view model. Mydata.Win7BorderSize changes only
    /// through ButtonSize.
    /// </summary>
    public double Win7BorderSize
    {
        get { return Mybordersize; }
        set
        {
            if (Equals(value, Mybordersize))
            {
                return;
            }

            Mybordersize = value;
            RaisePropertyChanged("Win7BorderSize");
        }
    }

    /// <summary>
    /// Brushes are compared by reference, so a new brush of the same colour is still stored and
    /// notified.
    /// </summary>
    public SolidColorBrush Color
    {
        get { return Mydata.Color; }
        set
        {
            if (Equals(Mydata.Color, value))
            {
                return;
            }

            Mydata.Color = value;
            RaisePropertyChanged("Color");
        }
    }

    public SolidColorBrush BorderColor
    {
        get { return Mydata.BorderColor; }
        set
        {
            if (Equals(Mydata.BorderColor, value))
            {
                return;
            }

            Mydata.BorderColor = value;
            RaisePropertyChanged("BorderColor");
        }
    }

    /// <summary>
    /// The GSn colours are structs compared by value, so writing the same colour again raises no
    /// notification. Each one lives only in Mydata.
    /// </summary>
    public Color GS0Color
    {
        get { return Mydata.GS0Color; }
        set
        {
            if (Mydata.GS0Color != value)
            {
                Mydata.GS0Color = value;
                RaisePropertyChanged("GS0Color");
            }
        }
    }

    public Color GS1Color
    {
        get { return Mydata.GS1Color; }
        set
        {
            if (Mydata.GS1Color != value)
            {
                Mydata.GS1Color = value;
                RaisePropertyChanged("GS1Color");
            }
        }
    }

    public Color GS2Color
    {
        get { return Mydata.GS2Color; }
        set
        {
            if (Mydata.GS2Color != value)
            {
                Mydata.GS2Color = value;
                RaisePropertyChanged("GS2Color");

            }
        }
    }

    public Color GS3Color
    {
        get { return Mydata.GS3Color; }
        set
        {
            if (Mydata.GS3Color != value)
            {
                Mydata.GS3Color = value;
                RaisePropertyChanged("GS3Color");
            }
        }
    }

    public Color GS4Color
    {
        get { return Mydata.GS4Color; }
        set
        {
            if (Mydata.GS4Color != value)
            {
                Mydata.GS4Color = value;
                RaisePropertyChanged("GS4Color");
            }
        }
    }

    public Color GS5Color
    {
        get { return Mydata.GS5Color; }
        set
        {
            if (Mydata.GS5Color != value)
            {
                Mydata.GS5Color = value;
                RaisePropertyChanged("GS5Color");
            }
        }
    }

    /// <summary>
    /// The "Over" variants follow the same pattern as GS0Color to GS5Color, each forwarding to its
    /// own Mydata field.
    /// </summary>
    public Color GS0ColorOver
    {
        get { return Mydata.GS0ColorOver; }
        set
        {
            if (Mydata.GS0ColorOver != value)
            {
                Mydata.GS0ColorOver = value;
                RaisePropertyChanged("GS0ColorOver");
            }
        }
    }

    public Color GS1ColorOver
    {
        get { return Mydata.GS1ColorOver; }
        set
        {
            if (Mydata.GS1ColorOver != value)
            {
                Mydata.GS1ColorOver = value;
                RaisePropertyChanged("GS1ColorOver");
            }
        }
    }

    public Color GS2ColorOver
    {
        get { return Mydata.GS2ColorOver; }
        set
        {
            if (Mydata.GS2ColorOver != value)
            {
                Mydata.GS2ColorOver = value;
                RaisePropertyChanged("GS2ColorOver");
            }
        }
    }

    public Color GS3ColorOver
    {
        get { return Mydata.GS3ColorOver; }
        set
        {
            if (Mydata.GS3ColorOver != value)
            {
                Mydata.GS3ColorOver = value;
                RaisePropertyChanged("GS3ColorOver");
            }
        }
    }

    public Color GS4ColorOver
    {
        get { return Mydata.GS4ColorOver; }
        set
        {
            if (Mydata.GS4ColorOver != value)
            {
                Mydata.GS4ColorOver = value;
                RaisePropertyChanged("GS4ColorOver");
            }
        }
    }

    public Color GS5ColorOver
    {
        get { return Mydata.GS5ColorOver; }
        set
        {
            if (Mydata.GS5ColorOver != value)
            {
                Mydata.GS5ColorOver = value;
                RaisePropertyChanged("GS5ColorOver");
            }
        }
    }

    #region Alternating BG Shadow Color

    /// <summary>
    /// Forwards to Mydata with the same reference comparison as Color.
    /// </summary>
    public SolidColorBrush ABBGBorderColor
    {
        get { return Mydata.ABBGBorderColor; }
        set
        {
            if (Equals(Mydata.ABBGBorderColor, value))
            {
                return;
            }

            Mydata.ABBGBorderColor = value;
            RaisePropertyChanged("ABBGBorderColor");
        }
    }

    public SolidColorBrush ABBGBorderOverColor
    {
        get { return Mydata.ABBGBorderOverColor; }
        set
        {
            if (Equals(Mydata.ABBGBorderOverColor, value))
            {
                return;
            }

            Mydata.ABBGBorderOverColor = value;
            RaisePropertyChanged("ABBGBorderOverColor");
        }
    }

    /// <summary>
    /// Shadow colours are compared by value, as with the GSn colours.
    /// </summary>
    public Color ABBGShadowColor
    {
        get { return Mydata.ABBGShadowColor; }
        set
        {
            if (Mydata.ABBGShadowColor != value)
            {
                Mydata.ABBGShadowColor = value;
                RaisePropertyChanged("ABBGShadowColor");
            }
        }
    }

    public Color ABBGShadowOverColor
    {
        get { return Mydata.ABBGShadowOverColor; }
        set
        {
            if (Mydata.ABBGShadowOverColor != value)
            {
                Mydata.ABBGShadowOverColor = value;
                RaisePropertyChanged("ABBGShadowOverColor");
            }
        }
    }

    #endregion Alternating BG Shadow Color

    /// <summary>
    /// Unlike the other appearance properties, the theme is kept in this object's own field and not
    /// in Mydata, so Save does not write it.
    /// </summary>
    public int Theme
    {
        get { return theme; }
        set
        {
            if (value != theme)
            {
                theme = value;
                RaisePropertyChanged("Theme");
            }
        }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Loads the data for the given language, then fills the collections in a fixed order, then
    /// creates the views over them.
    /// </summary>
    public RootViewModel(string language)
    {
        Mydata = RetroUIStorage.LoadRetroUIData(language);

        // Pinned Apps
        PinnedApps = new(Mydata);
        TabletViewApps = new(Mydata);
        Libraries = new(Mydata);
        MyComputer = new (Mydata);
        
        // SingleTree - a TreeView navigable directory structure that can be pointed at any location
        SingleTree = new NavTreeVm();
        
        // AddPinnedApps must run first, because the library and drive loaders take their pinned
        // flags from PinnedApps.Buttons. Both button loaders may fill in missing store-app icon
        // data on the shared model buttons.
        AddPinnedApps();
        AddTabletApps();
        AddLibraryFolders();
        AddComputerDrives();
        
        // The views are created after the collections are filled and stay bound to the same
        // instances.
        PinButtons = CollectionViewSource.GetDefaultView(PinnedApps.Buttons);
        LocalDrives = CollectionViewSource.GetDefaultView(MyComputer.Drives);
        LibraryFolders = CollectionViewSource.GetDefaultView(Libraries.Folders);
        TabletButtons = CollectionViewSource.GetDefaultView(TabletViewApps.Buttons);
    }

    #endregion

    #region Save Data

    /// <summary>
    /// Writes only Mydata. This includes values set through the forwarding properties and
    /// TVPosition numbers, but not state held only in view models.
    /// </summary>
    public void Save()
    {
        RetroUIStorage.SaveRetroUIData(Mydata);
    }

    #endregion

    #region Load Data

    /// <summary>
    /// Pre-load any pinned content so it can be displayed in the main container
    /// </summary>
    private void AddPinnedApps()
    {
        // Builds the small pinned list at 32-pixel icons, in the stored list order and not by
        // TVPosition.
        if (_pm == null)
        {
            _pm = new PackageManager();
        }

        // OK Ready to start loading any pinned content starting with LocalDrive objects
        foreach (var pb in Mydata.PinButtons)
        {
            // LOOK UP LOCAL DRIVE
            var ldrive = Mydata.FindLocalDriveByPath(pb.Action);

            // ACTION PATH IS A LOCAL DRIVE
            if (ldrive != null)
            {
                // Local drives use the drive-type icon, as in the tablet view.
                PinnedApps.Buttons.Add(new(pb, Mydata)
                {
                    Name = pb.Title,
                    ISource = IconHelper.GetIcon(ldrive.DriveTypeID),
                    Action = pb.Action
                });
            }
            else
            {
                // LOOKS LIKE IT IS A MODERN APP (makesure IconPath exists | TileColor is not null)
                if (pb.Action.StartsWith("metroID:"))
                {
                    // ICON DATA IS ALREADY AVAILABLE
                    if (File.Exists(pb.IconPath) && pb.IconBG != null)
                    {
                        PinnedApps.Buttons.Add(new(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = pb.Icon,
                            Action = pb.Action,
                            IconBG = pb.IconBG,
                            IconPath = pb.IconPath
                        });
                    }
                    else
                    {
                        // ICON DATA IS MISSING, LOOK IT UP

                        // path to the PNG with highest resolution available
                        var appName = pb.Action.Substring(8);
                        // The pinned list uses 32-pixel icons, while the tablet lookup uses 256.
                        // Whichever loader fills pb.Icon first also sets the icon that the cached
                        // branch reuses.
                        const int desiredWidth = 32;
                        var iconPath = MetroAppHelper.GetMetroAppPicturePath(appName);
                        pb.IconPath = MetroAppHelper.GetMetroAppPicturePath(appName);
                        pb.Icon = IconHelper.GetIcon(iconPath, iconsize: desiredWidth);
                        pb.IconBG = MetroAppHelper.GetMetroAppColor(appName);

                        PinnedApps.Buttons.Add(new(pb, Mydata)
                        {
                            Name = pb.Title,
                            ISource = pb.Icon,
                            Action = pb.Action,
                            IconBG = pb.IconBG,
                            IconPath = pb.IconPath
                        });
                    }
                }
                // blank placeholder buttons are only shown in the tablet view
                else if (!pb.Action.StartsWith("{"))
                {
                    // Any other non-placeholder action gets a 32-pixel icon taken from its path.
                    PinnedApps.Buttons.Add(new(pb, Mydata)
                    {
                        Name = pb.Title,
                        ISource = IconHelper.GetIcon(pb.Action, iconsize: 32),
                        Action = pb.Action
                    });
                }
            }
        }
    }

    #endregion // Load Data
}
