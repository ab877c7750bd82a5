/*
 * Builds a folder node's children on demand, listing its subfolders first and then, when
 * IncludeFileChildren is set, its visible files. A second directory in SecondaryPath is merged in
 * by name: a subfolder found in both becomes one node whose own SecondaryPath is set, so that node
 * merges both trees in turn when it is expanded. Files and folders are each sorted by name, with
 * all files placed ahead of all folders. A missing folder yields an empty list. An access denial
 * returns only what folderItems held at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace RetroUIStart.Models
{
    public class FolderItem : NavTreeItem
    {
        /// <summary>
        /// GetMyChildren tests this field rather than the property, because the getter turns null
        /// into an empty string.
        /// </summary>
        private string _sp; // secndary path ie. Programs on .user folders (normally not seen, but hidden)
        public string SecondaryPath { get { return _sp ?? ""; } set { _sp = value; } }

        public override ImageSource GetMyIcon()
        {
            MIcon = Helpers.IconHelper.GetIcon(FullPathName, 16)
                    ?? Helpers.GetIconFn.GetIconDll(FullPathName);
            return MIcon;
        }
        public override ObservableCollection<INavTreeItem> GetMyChildren()
        {
            // Maps each child name to the index it was added at; these indices match folderItems
            // only until the list is sorted.
            var namelist = new Hashtable();
            var index = 0;
            var fileItems = new List<INavTreeItem>();
            var folderItems = new List<INavTreeItem>();

            try
            {
                var folder = new DirectoryInfo(FullPathName);
                if (!folder.Exists)
                {
                    return new ObservableCollection<INavTreeItem>(folderItems);
                }
                // add folders
                foreach (var directory in folder.GetDirectories())
                {
                    INavTreeItem item = new FolderItem
                    {
                        FullPathName = directory.FullName,
                        FriendlyName = directory.Name,
                        IncludeFileChildren = IncludeFileChildren
                    };
                    folderItems.Add(item);
                    // Hashtable.Add throws on a duplicate key; names from one directory listing
                    // are distinct, so this holds for the primary folder.
                    namelist.Add(directory.Name, index++);
                }

                //fix for users folder system.
                if (_sp != null)
                {
                    var secondaryFolder = new DirectoryInfo(SecondaryPath);
                    if (secondaryFolder.Exists)
                    {
                        foreach (var directory in secondaryFolder.GetDirectories())
                        {
                            if (namelist.ContainsKey(directory.Name))
                            {
                                // The cast holds because only FolderItem nodes are added before
                                // the sort, and the stored index is still valid at this point.
                                var f = (FolderItem)folderItems[(int)namelist[directory.Name]];
                                f.SecondaryPath = directory.FullName;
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
                            }
                        }
                    }
                }
                // Sorting is done only after both directories are read, so the indices used for
                // merging stay correct until then.
                folderItems.Sort(new Helpers.INavTreeItemComparison());
                // add files
                if (IncludeFileChildren)
                {
                    // A file with the Hidden or System flag gives a nonzero mask and is skipped.
                    var files = folder.GetFiles().Where(file => (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0);
                    foreach (var file in files)
                    {
                        INavTreeItem item = new FileItem
                        {
                            FullPathName = file.FullName,
                            FriendlyName = Helpers.FileHelper.TrimExtension(file.Name)
                        };
                        fileItems.Add(item);
                        // A folder taken from the secondary path can already hold this name.
                        namelist[file.Name] = index++;
                    }


                    //fix for users folder system.
                    // ReSharper disable once InvertIf
                    if (_sp != null && Directory.Exists(SecondaryPath))
                    {
                        var secondaryFolder = new DirectoryInfo(SecondaryPath);
                        // Unlike the primary listing, these files are filtered inside the loop
                        // below.
                        var secondaryFiles = secondaryFolder.GetFiles();
                        // only add files that do not match directory names
                        foreach (var file in secondaryFiles)
                        {
                            // Skips hidden or system files and names already taken, so the copy in
                            // the primary folder wins.
                            if (
                                (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0 ||
                                namelist.ContainsKey(file.Name)) continue;

                            INavTreeItem item = new FileItem
                            {
                                FullPathName = file.FullName,
                                FriendlyName = Helpers.FileHelper.TrimExtension(file.Name)
                            };
                            fileItems.Add(item);
                            // The name was checked just above, so this Add cannot hit a duplicate;
                            // for files the index only marks the name as taken.
                            namelist.Add(file.Name, index++);
                        }
                    }
                    fileItems.Sort(new Helpers.INavTreeItemComparison()); // sort only the files
                    // Inserting at position 0 puts the sorted files ahead of the sorted folders,
                    // e.g. files a, b and folders x, y give a, b, x, y.
                    folderItems.InsertRange(0, fileItems);
                }
            }
            catch (System.UnauthorizedAccessException)  {}
            
            // After a caught access denial control reaches here; files are inserted only at the
            // very end, so in that case none of them are in the list.
            return new ObservableCollection<INavTreeItem>(folderItems);    
        }
    }
}
