#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Collections.ObjectModel;
using RetroUIStart.ViewModels;

#endregion


namespace RetroUIStart.Models
{
    /// <summary>
    /// Base for tree nodes; subclasses supply the icon and child list, which are built lazily on
    /// first read.
    /// </summary>
    public abstract class NavTreeItem : ViewModelBase, INavTreeItem, INotifyPropertyChanged, IComparable<INavTreeItem>
    {

        #region Private Fields

        private bool _isExpanded;
        private bool _isSelected;
        protected ImageSource MIcon;
        protected SolidColorBrush MIconBG;
        protected ObservableCollection<INavTreeItem> MChildren;

        #endregion // Private Fields

        #region Constructors

        public abstract ImageSource GetMyIcon();
        public abstract ObservableCollection<INavTreeItem> GetMyChildren();

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Gets the name to display for this node in the tree.
        /// </summary>
        public string FriendlyName { get; set; }


        public ImageSource MyIcon
        {
            // Loaded on first read; if GetMyIcon returns null, it is called again on the next
            // read.
            get { return MIcon ?? (MIcon = GetMyIcon()); }
            set { MIcon = value; }
        }

       public SolidColorBrush IconBG
        {
            get { return MIconBG;}
            set { MIconBG = value; }
        }

        public string IconPath { get; set; }
        public string FullPathName { get; set; }

        /// <summary>
        /// Gets/sets the child items of this node, loaded on first access.
        /// </summary>
        public ObservableCollection<INavTreeItem> Children
        {
            // Built on first read; after DeleteChildren sets the field to null, the next read
            // rebuilds the list from disk.
            get { return MChildren ?? (MChildren = GetMyChildren()); }

            set { SetProperty(ref MChildren, value); }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                SetProperty(ref _isExpanded, value);
            }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        #endregion // Public Properties

        #region Methods

        #region public

        /// <summary>
        /// this deletes this item's Children collection, and all their children recursively
        /// without this, when at the top level node, as the .NET garbage collector 
        /// has to guess which order to destroy the references 
        /// the "children" might be destroyed before the "parents"
        /// which throws an exception over the listener to .CollectionChanged
        /// </summary>
        public void DeleteChildren()
        {
            if (MChildren == null) return;
            // Walks backwards so RemoveAt never shifts an index not yet visited; each child is
            // emptied before it is removed.
            for (var i = MChildren.Count - 1; i >= 0; i--)
            {
                MChildren[i].DeleteChildren();
                MChildren[i] = null;
                MChildren.RemoveAt(i);
            }
            MChildren = null;
        }
        #endregion // public

        #endregion // Methods

        #region IComparable<INavTreeItem> Members

        #region IComparable Members

        public int CompareTo(INavTreeItem other)
        {
            // Ordinal and case-sensitive, so upper-case names sort before lower-case ones; other
            // must not be null.
            return String.Compare(FriendlyName, other.FriendlyName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Copied into each child FolderItem when it is created, so changing it later leaves
        /// existing children unchanged.
        /// </summary>
        public bool IncludeFileChildren { set; get; }

        #endregion

        #endregion // IComparable<INavTreeItem> Members


    }


    /// <summary>
    /// Represents the root node of the Start Menu
    /// </summary>
    public class StartMenuRootItem : NavTreeItem
    {
        #region Constructors

        public StartMenuRootItem()
        {
            // FullPathName is a marker rather than a real path; IsExpanded is true so the root
            // shows open.
            FriendlyName = "Programs";
            IsExpanded = true;
            FullPathName = "$xxStartMenuRootFolders$";
        }

        public override ImageSource GetMyIcon()
        {
            MIcon = Helpers.IconHelper.GetIcon(FullPathName, 16)
                    ?? Helpers.GetIconFn.GetIconDll(FullPathName);
            return MIcon;
        }

        #endregion // Constructors

        /// <summary>
        /// Merges the user's and the all-users' Programs folders into one list, shown as modern
        /// apps first, then files, then folders, each group sorted by name.
        /// </summary>
        public override ObservableCollection<INavTreeItem> GetMyChildren()
        {
            var namelist = new Hashtable();
            var folderItems = new List<INavTreeItem>();
            var fileItems = new List<INavTreeItem>();
            var pFolders = new[]
              {
                new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + @"\Programs"),
                new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\Programs")
          };
            var index = 0;

            // special case where there are no folders
            if (pFolders.Length == 0)
            {
                return new ObservableCollection<INavTreeItem>(folderItems);
            }

            //user folders first, then admin ones.
            foreach (var programs in pFolders.Where(programs => programs.Exists))
            {
                foreach (var directory in programs.GetDirectories())
                {
                    // A folder name found in both Programs trees becomes a single node; the later
                    // directory is kept as its SecondaryPath, and that node merges both when
                    // expanded.
                    if (namelist.ContainsKey(directory.Name))
                    {
                        var folder = (FolderItem)folderItems[(int)namelist[directory.Name]];
                        folder.SecondaryPath = directory.FullName;
                    }
                    else
                    {
                        INavTreeItem item = new FolderItem
                        {
                            FullPathName = directory.FullName,
                            FriendlyName = directory.Name,
                            IncludeFileChildren = IncludeFileChildren
                        };
                        folderItems.Add(item);
                        namelist.Add(directory.Name, index++);
                    } // else
                }
                // only do this concerning files on 
                if (IncludeFileChildren)
                {
                    var files = programs.GetFiles().Where(file => (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0);
                    // only add files that do not match directory names
                    foreach (var myfile in files.Where(file => !namelist.ContainsKey(file.Name)))
                    {
                        INavTreeItem item = new FileItem
                        {
                            FullPathName = myfile.FullName,
                            FriendlyName = Helpers.FileHelper.TrimExtension(myfile.Name)
                        };
                        fileItems.Add(item);
                        namelist.Add(myfile.Name, index++);
                    }
                } // check if files
            } // foreach
            // Sorted only after both trees are read, so the stored indices still hold while the
            // second tree is merged.
            folderItems.Sort(new Helpers.INavTreeItemComparison());
            if (IncludeFileChildren == true)
            {
                fileItems.Sort(new Helpers.INavTreeItemComparison());
                // Files go in front of the folders.
                folderItems.InsertRange(0, fileItems);
            }
            // insert the metros apps here.
            if (App.Settings.IsShowMetroApps)
            {
                // The icon is set here from the app data, so GetMyIcon only runs if ISource is
                // null.
                var metroApps = App.MetroApps.MetroApps;
                var lst = new List<INavTreeItem>();
                foreach (var ma in metroApps)
                {
                    INavTreeItem item = new FileItem
                    {
                        FriendlyName = ma.Name,
                        MyIcon = ma.ISource,
                        FullPathName = ma.Path,
                        IconPath = ma.IconPath,
                        IconBG = ma.BkgrndColor,
                    };
                    lst.Add(item);
                }
                lst.Sort(new Helpers.INavTreeItemComparison());
                // Modern apps go in front of everything, so they list above files and folders.
                folderItems.InsertRange(0, lst);
            }
            return new ObservableCollection<INavTreeItem>(folderItems);
        }
    }
}
