/*
 * Holds the settings for a start screen: colours, brushes and sizes for buttons and borders, plus
 * observable lists of pinned buttons, library folders and ready drives. Every property setter
 * raises PropertyChanged only when the value changes, so bound WPF views refresh without redundant
 * notifications. The three-argument constructor sets language and first-run values, then fills the
 * lists from the libraries directory, the system's drives and the supplied buttons.
 * GetIconSizeAttrib applies a size preset, and setting ButtonSize also derives Win7BorderSize. The
 * static GetPath and Load resolve the settings file under the roaming application data folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

using RetroUIStart.Helpers;
using RetroUIStart.Models;

namespace RetroUIStart
{
    public class RetroUIData : INotifyPropertyChanged
    {
        // FIELDS
        const string CFileName = "StartSettings.xml";

        /// <summary>
        /// The three collections are created once and never replaced, so bindings made to the
        /// getters stay valid. The Get methods only append to them and never clear them.
        /// </summary>
        private readonly ObservableCollection<LibraryFolder> _mLibfolders = new ObservableCollection<LibraryFolder>();
        private readonly ObservableCollection<LocalDrive> _mLocaldrives = new ObservableCollection<LocalDrive>();
        private readonly ObservableCollection<PinnedButton> _mPbuttons = new ObservableCollection<PinnedButton>();
        private SolidColorBrush _mAbbgbordercolor;        
        private SolidColorBrush _mAbbgborderovercolor;
        private Color _mAbbgshadowcolor;
        private Color _mAbbgshadowovercolor;
        private SolidColorBrush _mBordercolor;
        /// <summary>
        /// Backing field for Win7BorderSize. The ButtonSize setter keeps it at two less than the
        /// button size.
        /// </summary>
        private double _mBordersize;
        private Thickness _mButtonmargin;
        private double _mButtonsize;
        private SolidColorBrush _mColor;
        private double _mFontsize;
        private Color _mGS0Color;
        private Color _mGS0Colorover;
        private Color _mGS1Color;
        private Color _mGS1Colorover;
        private Color _mGS2Color;
        private Color _mGS2Colorover;
        private Color _mGS3Color;
        private Color _mGS3Colorover;
        private Color _mGS4Color;
        private Color _mGS4Colorover;
        private Color _mGS5Color;
        private Color _mGS5Colorover;
        private double _mIconsize;
        private string _mLanguage;
        private string _firstruntime;
    
        // CONSTRUCTORS
        public RetroUIData()
        {
        }

        /// <summary>
        /// Each Get call appends to its list without clearing it, so calling these methods again on
        /// the same instance would duplicate entries.
        /// </summary>
        public RetroUIData(IEnumerable<PinnedButton> pbuttons, string language, string firstrun)
        {
            Language = language;
            FirstRun = firstrun;
            GetLibraryFolders();
            GetLocalDrives();
            GetPinnedApps(pbuttons);
        }

        // PROPERTIES
        public string Language
        {
            get { return _mLanguage; }
            set
            {
                // String inequality here compares contents ordinally and is case-sensitive, so
                // "en" and "EN" count as a change.
                if (value != _mLanguage)
                {
                    _mLanguage = value;
                    OnPropertyChanged("Language");
                }
            }
        }

        public string FirstRun
        {
            get { return _firstruntime; }
            set
            {
                if (value != _firstruntime)
                {
                    _firstruntime = value;
                    OnPropertyChanged("FirstRun");
                }
            }
        }

        public SolidColorBrush BorderColor
        {
            get { return _mBordercolor; }
            set
            {
                // Equals on a brush compares references. A new SolidColorBrush of the same colour
                // still replaces the field and raises the event.
                if (Equals(_mBordercolor, value))
                {
                    return;
                }
                _mBordercolor = value;
                OnPropertyChanged("BorderColor");
            }
        }        

        /// <summary>
        /// Color is a struct, and == compares its channels, so assigning an identical colour raises
        /// no event. The GS1 to GS5 setters below use the same check in inverted form.
        /// </summary>
        public Color GS0Color
        {
            get { return _mGS0Color; }
            set
            {
                if (_mGS0Color == value)
                {
                    return;
                }
                _mGS0Color = value;
                OnPropertyChanged("GS0Color");
            }
        }
        public Color GS1Color
        {
            get { return _mGS1Color; }
            set
            {
                if (_mGS1Color != value)
                {
                    _mGS1Color = value;
                    OnPropertyChanged("GS1Color");
                }
            }
        }
        public Color GS2Color
        {
            get { return _mGS2Color; }
            set
            {
                if (_mGS2Color != value)
                {
                    _mGS2Color = value;
                    OnPropertyChanged("GS2Color");
                }
            }
        }
        public Color GS3Color
        {
            get { return _mGS3Color; }
            set
            {
                if (_mGS3Color != value)
                {
                    _mGS3Color = value;
                    OnPropertyChanged("GS3Color");
                }
            }
        }
        public Color GS4Color
        {
            get { return _mGS4Color; }
            set
            {
                if (_mGS4Color != value)
                {
                    _mGS4Color = value;
                    OnPropertyChanged("GS4Color");
                }
            }
        }
        public Color GS5Color
        {
            get { return _mGS5Color; }
            set
            {
                if (_mGS5Color != value)
                {
                    _mGS5Color = value;
                    OnPropertyChanged("GS5Color");
                }
            }
        }

        /// <summary>
        /// The "Over" colours follow the same change check as their plain counterparts and notify
        /// under their own property names.
        /// </summary>
        public Color GS0ColorOver
        {
            get { return _mGS0Colorover; }
            set
            {
                if (_mGS0Colorover != value)
                {
                    _mGS0Colorover = value;
                    OnPropertyChanged("GS0ColorOver");
                }
            }
        }
        public Color GS1ColorOver
        {
            get { return _mGS1Colorover; }
            set
            {
                if (_mGS1Colorover != value)
                {
                    _mGS1Colorover = value;
                    OnPropertyChanged("GS1ColorOver");
                }
            }
        }
        public Color GS2ColorOver
        {
            get { return _mGS2Colorover; }
            set
            {
                if (_mGS2Colorover != value)
                {
                    _mGS2Colorover = value;
                    OnPropertyChanged("GS2ColorOver");
                }
            }
        }
        public Color GS3ColorOver
        {
            get { return _mGS3Colorover; }
            set
            {
                if (_mGS3Colorover != value)
                {
                    _mGS3Colorover = value;
                    OnPropertyChanged("GS3ColorOver");
                }
            }
        }
        public Color GS4ColorOver
        {
            get { return _mGS4Colorover; }
            set
            {
                if (_mGS4Colorover != value)
                {
                    _mGS4Colorover = value;
                    OnPropertyChanged("GS4ColorOver");
                }
            }
        }
        public Color GS5ColorOver
        {
            get { return _mGS5Colorover; }
            set
            {
                if (_mGS5Colorover != value)
                {
                    _mGS5Colorover = value;
                    OnPropertyChanged("GS5ColorOver");
                }
            }
        }

        /// <summary>
        /// Like BorderColor, this compares brush references rather than colours.
        /// </summary>
        public SolidColorBrush ABBGBorderColor
        {
            get { return _mAbbgbordercolor; }
            set
            {
                if (Equals(_mAbbgbordercolor, value))
                {
                    return;
                }
                _mAbbgbordercolor = value;
                OnPropertyChanged("ABBGBorderColor");
            }
        }
        public SolidColorBrush ABBGBorderOverColor
        {
            get { return _mAbbgborderovercolor; }
            set
            {
                if (Equals(_mAbbgborderovercolor, value))
                {
                    return;
                }
                _mAbbgborderovercolor = value;
                OnPropertyChanged("ABBGBorderOverColor");
            }
        }

        public Color ABBGShadowColor
        {
            get { return _mAbbgshadowcolor; }
            set
            {
                if (_mAbbgshadowcolor != value)
                {
                    _mAbbgshadowcolor = value;
                    OnPropertyChanged("ABBGShadowColor");
                }
            }
        }
        public Color ABBGShadowOverColor
        {
            get { return _mAbbgshadowovercolor; }
            set
            {
                if (_mAbbgshadowovercolor != value)
                {
                    _mAbbgshadowovercolor = value;
                    OnPropertyChanged("ABBGShadowOverColor");
                }
            }
        }

        /// <summary>
        /// The property shares its name with the System.Windows.Media.Color type. C# resolves each
        /// use of "Color" by context, so the Color-typed fields above still refer to the struct.
        /// </summary>
        public SolidColorBrush Color
        {
            get { return _mColor; }
            set
            {
                if (Equals(_mColor, value)) return;
                _mColor = value;
                OnPropertyChanged("Color");
            }
        }

        public Thickness ButtonMargin
        {
            get { return _mButtonmargin; }
            set
            {
                // Thickness inequality compares all four sides, so a margin differing only on one
                // side still notifies.
                if (value!=_mButtonmargin)
                {
                    _mButtonmargin = value;
                    OnPropertyChanged("ButtonMargin");
                }
            }
        }

        public double FontSize
        {
            get { return _mFontsize; }
            set
            {
                // Equals on two doubles uses Double.Equals, which treats NaN as equal to NaN.
                // Assigning NaN twice therefore notifies only once, where == would notify every
                // time.
                if (Equals(value, _mFontsize)) return;
                _mFontsize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public double IconSize
        {
            get { return _mIconsize; }
            set
            {
                if (Equals(value, _mIconsize)) return;
                _mIconsize = value;
                OnPropertyChanged("IconSize");
            }
        }

        public double ButtonSize
        {
            get { return _mButtonsize; }
            set
            {
                if (Equals(value, _mButtonsize)) return;
                _mButtonsize = value;
                // The border size is derived before ButtonSize is announced, so listeners hear
                // Win7BorderSize first. For example, 96 gives 94.
                Win7BorderSize = value - 2.0;
                OnPropertyChanged("ButtonSize");
            }
        }

        /// <summary>
        /// Can be set directly, but the next change to ButtonSize overwrites it.
        /// </summary>
        public double Win7BorderSize
        {
            get { return _mBordersize; }
            set
            {
                if (Equals(value, _mBordersize)) return;
                _mBordersize = value;
                OnPropertyChanged("Win7BorderSize");
            }
        }

        /// <summary>
        /// Exposes the live collection, so callers' Add, Remove and Move calls reach the UI through
        /// the collection's own change events.
        /// </summary>
        public ObservableCollection<PinnedButton> PinButtons
        {
            get { return _mPbuttons; }
        }

        public ObservableCollection<LocalDrive> LocalDrives
        {
            get { return _mLocaldrives; }
        }
        public ObservableCollection<LibraryFolder> LibraryFolders
        {
            get { return _mLibfolders; }
        }

        // EVENTS
        public event PropertyChangedEventHandler PropertyChanged;

        // METHODS
        public void GetIconSizeAttrib(int sizeid)
        {     
            // Maps a preset id to sizes. Icons are always half the button size: id 0 gives 64/32
            // with font 10 and margin 3, and id 3 gives 192/96 with font 18 and margin 9. Id 1 and
            // every unlisted id, such as -1 or 7, give the same 96/48 medium preset. Setting
            // ButtonSize updates Win7BorderSize as a side effect.
            switch (sizeid)
            {
                case 0:
                    ButtonSize = 64.0;
                    IconSize = 32.0;
                    FontSize = 10.0;
                    ButtonMargin  = new Thickness(3.0);
                    break;
                case 1:
                    ButtonSize = 96.0;
                    IconSize = 48.0;
                    FontSize = 12.0;
                    ButtonMargin = new Thickness(5.0);
                    break;
                case 2:
                    ButtonSize = 128.0;
                    IconSize = 64.0;
                    FontSize = 14.0;
                    ButtonMargin = new Thickness(7.0);
                    break;
                case 3:
                    ButtonSize = 192.0;
                    IconSize = 96.0;
                    FontSize = 18.0;
                    ButtonMargin = new Thickness(9.0);
                    break;
                default:
                    ButtonSize = 96.0;
                    IconSize = 48.0;
                    FontSize = 12.0;
                    ButtonMargin = new Thickness(5.0);
                    break;
            }           
        }

        private string GetFriendlyDriveType(string drivetype)
        {
            // Receives DriveType.ToString() names and looks up a display label in the current
            // language table by key. Unknown, NoRootDirectory and any other name yield an empty
            // label.
            switch (drivetype)
            {
                case "Fixed":
                    return App.languages.CurrentLanguage["LOCALDISK"];
                case "Network":
                    return App.languages.CurrentLanguage["NETDRIVE"];
                case "CDRom":
                    return App.languages.CurrentLanguage["CDDVD"];
                case "Removable":
                    return App.languages.CurrentLanguage["REMOVEABLE"];
                case "Ram":
                    return App.languages.CurrentLanguage["RAMDISK"];
                case "Unknown":
                    return "";
                case "NoRootDirectory":
                    return "";
                default:
                    return "";

            }
        }

        private int GetDriveTypeID(string drivetype)
        {
            // Ram, Unknown, NoRootDirectory and unrecognised names all share id 4, so the id
            // cannot tell them apart even though the labels differ for Ram.
            switch (drivetype)
            {
                case "Fixed":
                    return 0;
                case "Network":
                    return 1;
                case "CDRom":
                    return 2;
                case "Removable":
                    return 3;
                case "Ram":
                    return 4;
                case "Unknown":
                    return 4;
                case "NoRootDirectory":
                    return 4;
                case "Computer":
                    return 5;
                default:
                    return 4;
            }
        }

        private static string GetRetroUIDataFolder(bool createIfNeeded)
        {
            // The folder sits under the current user's roaming ApplicationData directory.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var retroUiFolder = Path.Combine(path, @"Garralor\RetroUI");

            // With createIfNeeded false, an absent folder throws DirectoryNotFoundException
            // instead of returning a path that does not exist. With true, CreateDirectory builds
            // any missing parent folders as well.
            if (!Directory.Exists(retroUiFolder))
            {
                if (createIfNeeded)
                {
                    Directory.CreateDirectory(retroUiFolder);
                }
                else
                {
                    throw new DirectoryNotFoundException();
                }
            }

            return retroUiFolder;
        }
        
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call cannot produce a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Convenience overload used by every setter. The string must match the property name
        /// exactly for WPF bindings to pick up the change.
        /// </summary>
        public void OnPropertyChanged(string p)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(p));
        }

        public void ReorderPinnedButtons(int oldIndex, int newIndex)
        {
            // A negative oldIndex is clamped to 0, but newIndex is passed as is, so an
            // out-of-range target makes ObservableCollection.Move throw
            // ArgumentOutOfRangeException. For example, (-1, 2) moves the first button to index 2
            // and raises a single Move notification.
            _mPbuttons.Move(oldIndex < 0 ? 0 : oldIndex, newIndex);
        }

        public PinnedButton FindPinnedButtonByName(string name)
        {
            // Compares titles exactly and case-sensitively. Returns the first match, or null when
            // none matches.
            return _mPbuttons.FirstOrDefault(pb => pb.Title == name);
        }

        public PinnedButton FindPinnedButtonByAction(string action)
        {
            // Walks buttons in order and stops at the first match. Each visited button containing
            // "%" has its Action rewritten in place with environment variables expanded, so the
            // stored value changes permanently. Buttons after the match stay unexpanded.
            foreach (var pb in _mPbuttons)
            {
                // For example, "%WINDIR%\notepad.exe" becomes the expanded Windows path before the
                // comparison, so callers should pass an already expanded action.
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
        public LocalDrive FindLocalDriveByPath(string path)
        {
            // Exact string match on the root path, such as "C:\". A different case or missing
            // trailing backslash finds nothing and returns null.
            return _mLocaldrives.FirstOrDefault(ld => ld.Path == path);
        }

        public static RetroUIData Load()
        {
            // The path result is discarded. The call matters only because it throws
            // DirectoryNotFoundException when the data folder is missing. Otherwise a new instance
            // with default values and empty collections is returned.
            GetPath(false);
            return new RetroUIData();
        }

        public static string GetPath(bool createDirectoryIfNeeded)
        {
            // The folder is created only when createDirectoryIfNeeded is true. The file name is
            // appended either way, and the file itself is neither checked nor created.
            return Path.Combine(GetRetroUIDataFolder(createDirectoryIfNeeded), CFileName);
        }

        public void GetPinnedApps(IEnumerable<PinnedButton> pbuttons)
        { // This gets pinned buttons
            // Appends in the caller's enumeration order after any existing entries, which defines
            // the initial pinned order that ReorderPinnedButtons later changes.
            foreach (var pb in pbuttons)
            {
                _mPbuttons.Add(pb);
            }
        }

        public void GetLibraryFolders()
        {
            // Only files that are neither Hidden nor System and whose extension is exactly
            // ".library-ms" become folders. The comparison is case-sensitive, so ".Library-ms" is
            // skipped. Each folder's Name is the file name passed through
            // FileHelper.TrimExtension, and its Path is the full file path.
            var librarySearch = Helpers.FileEnumerator.GetFiles(PathEnumerator.GetLibrariesDir());
            var libraryFilesList = (
                from f in librarySearch
                let file = new FileInfo(f)
                where
                    (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0 &&
                    file.Extension == ".library-ms"
                select
                    new LibraryFolder
                    {
                        Name = FileHelper.TrimExtension(file.Name),
                        Path = file.FullName
                    }).ToList();
            // The query is materialised with ToList first, so file attributes are read once before
            // the observable collection starts raising Add events.
            foreach(var folder in libraryFilesList)
            {
                _mLibfolders.Add(folder);
            }
        }
        public void GetLocalDrives()
        { // Gets Drives and Put it into an Observable Collection
            // Drives where IsReady is false are left out, for example an optical drive with no
            // disc.
            var drives = DriveInfo.GetDrives();
            var localDrivesList = (
                from d in drives
                where d.IsReady
                select
                    new LocalDrive
                    {
                        // Name and Path both hold the root directory, for example "C:\".
                        // FindLocalDriveByPath matches against this Path.
                        Name = d.RootDirectory.FullName,
                        Path = d.RootDirectory.FullName,
                        DriveType = GetFriendlyDriveType(d.DriveType.ToString()),
                        DriveTypeID = GetDriveTypeID(d.DriveType.ToString())
                    }).ToList();
            // Each drive is added separately, so a bound view receives one Add notification per
            // drive.
            foreach (var drive in localDrivesList)
            {
                _mLocaldrives.Add(drive);
            }
        }
    }

}
