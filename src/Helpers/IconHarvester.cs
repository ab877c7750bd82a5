/*
 * Resolves a path, shortcut, library description, web address or picture to a single
 * System.Drawing.Icon, trying to return one frame of a preferred size. Most branches open a
 * resource file with IconExtractor, take one icon by index, split it into frames with
 * IconExtractor.SplitIcon, and return the first frame whose width matches and whose bit depth, as
 * read by GetIconBitDepth, is 32. Get16xIcon, Get32xIcon and GetIcon share the same branches and
 * differ only in which widths they try. Pictures are redrawn by MakeIcon into a 256-pixel square.
 * Failures end at the shell's associated icon or at NoIconFound, which may itself return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace RetroUIStart.Helpers {
    /// <summary>
    /// Has no fields. Every member is static and works only from its arguments and the files it
    /// opens, so calls need no set-up and can run in any order.
    /// </summary>
    class IconHarvester {
        /// <summary>
        /// Frees a native icon handle. MakeIcon uses it to release the handle that Bitmap.GetHicon
        /// creates, because Icon.FromHandle wraps that handle without taking ownership of it. The
        /// int result is ignored there.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Reads the icon at resource position index from myfilename itself; no shortcut is
        /// resolved. It returns the first 32-pixel, 32-bit frame, else the first 16-pixel, 32-bit
        /// frame, else NoIconFound's generic icon. Example: if the icon at index 2 splits into 48-,
        /// 32- and 16-pixel frames, all 32-bit, the 32-pixel frame is returned. If it splits into
        /// an 8-bit 32-pixel frame and a 32-bit 16-pixel frame, the 16-pixel one is returned.
        /// </summary>
        public static System.Drawing.Icon GetIconForShortcut(string myfilename,int index) {
            try {
                System.Drawing.Icon myreturn = null;
                using (IconExtractor extractor = new IconExtractor(myfilename)) {
                    // An extractor that reports no icons ends the call with the generic icon
                    // before index is used. Returning inside the using block still disposes the
                    // extractor.
                    if (extractor.IconCount == 0) {
                        myreturn = NoIconFound(myfilename);
                        return myreturn;
                    }

                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                    try {
                        // index goes straight to the extractor, with no range test here. Only
                        // Win32Exception and BadImageFormatException are swallowed, and either one
                        // leaves myreturn null, which is then handed to SplitIcon. Any other
                        // exception type passes through both these handlers and the outer ones to
                        // the caller.
                        myreturn = extractor.GetIcon(index);
                    } catch (System.ComponentModel.Win32Exception eWin32Exception) {
                        //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                    } catch (System.BadImageFormatException eBadImageFormatException) {
                        //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                    }
                }
                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                // A null frame array gives the generic icon instead of a null result, and both
                // size searches are skipped.
                if (myIcons == null) {
                    myreturn = NoIconFound(myfilename);
                    return myreturn;
                }

                // Where followed by an immediate return takes the first matching frame, so the
                // order of the split array breaks ties. Only Width is compared; Height is never
                // checked. Because && short-circuits, GetIconBitDepth, which saves the frame to a
                // stream, runs only for frames of the right width.
                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32)) {
                    myreturn = iFile;
                    return myreturn;
                }
                // Second pass, reached only when no frame is both 32 pixels wide and 32-bit.
                // Frames of any other depth, such as 8-bit palette frames, are never returned,
                // whatever their size.
                foreach (System.Drawing.Icon iFile in myIcons) {
                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32) {
                        myreturn = iFile;
                        return myreturn;
                    }
                }
                // Reached when no frame is 16 pixels at 32 bits per pixel.
                myreturn = NoIconFound(myfilename);
                return myreturn;
            } catch (System.ComponentModel.Win32Exception Win32Err) {
                // A Win32Exception raised outside the inner try lands here, for example one from
                // opening the extractor or from splitting. An existing file gets the shell's
                // associated icon as it comes, with no split and no size or depth filter. A
                // missing file gets the generic icon.
                if (System.IO.File.Exists(myfilename)) {
                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                    return myreturn;
                } else {
                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                    return myreturn;
                }
            } catch (System.BadImageFormatException BadImg) {
                //This is usually:  Error converting 0x2 (2)
                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                return myreturn;
            }         
        }

        /// <summary>
        /// Returns a 16-pixel, 32-bit frame for a path by switching on its lower-cased extension.
        /// Programs, pictures, library descriptions, .ico files and shortcuts have their own cases.
        /// Every other extension, including none, goes to the default case, which tests for a web
        /// address, a leading %, a folder and a plain file, in that order. Only the branches that
        /// split icons keep to the 16-pixel size. Pictures become 256-pixel icons, and shell
        /// fallbacks come back at whatever size the shell gives.
        /// </summary>
        public static System.Drawing.Icon Get16xIcon(string myfilename)
        {
            string fileExtension = Path.GetExtension(myfilename);  //prevents direcories that end in .exe from being recognized incorrectly.
            // Path.GetExtension returns null only for a null path. A name without an extension
            // yields an empty string and reaches the default case, so in effect this test
            // separates a null path from everything else.
            if (!(fileExtension == null))
            {
                // Lower-casing makes the case labels match regardless of case, so "Setup.EXE" and
                // "setup.exe" take the same branch.
                switch (fileExtension.ToLower())
                {
                    // Executables are read directly, always at resource index 0, and the result is
                    // filtered down to a single 16-pixel frame.
                    case ".exe":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(myfilename))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }

                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    // Index 0 is the first icon the extractor exposes for the
                                    // file. A swallowed exception leaves myreturn null, and that
                                    // null is what SplitIcon receives below.
                                    myreturn = extractor.GetIcon(0);
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                }
                                catch (System.BadImageFormatException eBadImageFormatException)
                                {
                                    //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            // Checked before the loop, because foreach over a null array would
                            // throw; a null split turns into the generic icon instead.
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }

                            // Only one width is searched in this method: the first frame that is
                            // 16 pixels wide and 32-bit wins. An executable whose icon holds only
                            // 32- and 48-pixel frames, or only 8-bit 16-pixel frames, ends with
                            // the generic icon.
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            // Reached when no frame is 16 pixels at 32 bits per pixel.
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            // The executable exists but its icon could not be read through the
                            // extractor, so the shell is asked for its icon instead. That icon
                            // skips the 16-pixel filter.
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    // The four picture extensions share one case. Other picture extensions, such
                    // as .jpeg, are not listed; they go to the default case, where an existing
                    // file takes the shell's associated icon.
                    case ".bmp":
                    case ".gif":
                    case ".png":
                    case ".jpg":
                        // A missing picture does not return inside this case. The break below
                        // leaves the switch, and the method's last statement returns the generic
                        // icon.
                        if (File.Exists(myfilename))
                        {
                            using System.Drawing.Image picture = System.Drawing.Image.FromFile(myfilename);
                            // The size 256 is fixed here even though this method looks for
                            // 16-pixel frames elsewhere, so a picture comes back as a 256-pixel
                            // square icon. The using declaration above disposes the picture when
                            // this block ends, after MakeIcon has finished drawing it.
                            // Image.FromFile keeps the file locked until then.
                            System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                            return myreturn;
                        }
                        break;
                    // A .library-ms file is never opened for its icon. The icon comes from
                    // imageres.dll, at a fixed index chosen from words in the path.
                    case ".library-ms":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\imageres.dll"))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    // The tests run in order against the whole path with
                                    // case-sensitive Contains, so the first word found wins. A
                                    // path such as C:\Users\Documents\Videos.library-ms gets index
                                    // 188, not 191. A lower-case "music.library-ms" matches none
                                    // of the words and falls through to index 195.
                                    if (myfilename.Contains("Documents"))  //May work on 7 and (7 like builds on 10)
                                    {
                                        myreturn = extractor.GetIcon(188);
                                    }
                                    else if (myfilename.Contains("Music"))
                                    {
                                        myreturn = extractor.GetIcon(190);
                                    }
                                    else if (myfilename.Contains("Pictures"))
                                    {
                                        myreturn = extractor.GetIcon(189);
                                    }
                                    else if (myfilename.Contains("Podcasts"))
                                    {   //This icon only works on systems that with Windows Media Player, so we can only use this icon if the dll exits.
                                        // The Zune resource file is optional. Without it, no icon
                                        // is chosen here, myreturn stays null and the null split
                                        // gives the generic icon.
                                        if (File.Exists(@"C:\Program Files\Zune\ZuneResources.dll"))
                                        {
                                            using (IconExtractor extractorZune = new IconExtractor(@"C:\Program Files\Zune\ZuneResources.dll"))
                                            {
                                                // The optional file is present but yields no icons.
                                                // The generic icon is returned straight away, the
                                                // split is skipped, and both extractors are disposed
                                                // as the nested using blocks unwind.
                                                if (extractorZune.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(myfilename);
                                                    return myreturn;
                                                }

                                                // Index 0 of the optional file is used. A
                                                // Win32Exception here is caught by the handler below
                                                // and leaves myreturn null. This branch has no inner
                                                // handler for BadImageFormatException, so that
                                                // exception reaches the outer catch and returns the
                                                // generic icon.
                                                myreturn = extractorZune.GetIcon(0);
                                            }
                                        }
                                    }
                                    else if (myfilename.Contains("Videos"))
                                    {
                                        myreturn = extractor.GetIcon(191);
                                    }
                                    else
                                    {
                                        // Any path that matches none of the five words, such as a
                                        // library with a custom name, takes index 195.
                                        myreturn = extractor.GetIcon(195);
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            // Library icons get the same single 16-pixel, 32-bit search as
                            // executables.
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            // Reached when no frame is 16 pixels at 32 bits per pixel.
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            // For a library path, this asks the shell for the icon of the
                            // .library-ms file itself, not for an imageres.dll entry.
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    case ".ico":
                        {
                            // .ico files are handed whole to the shell's associated-icon lookup.
                            // There is no split and no size or bit-depth filter, so the frame
                            // returned is whatever the shell picks.
                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                            return myreturn;
                        }                    
                    case ".lnk":
                        // Shortcuts are resolved first. The branch then dispatches again, this
                        // time on the target's extension: programs, pictures, folders and other
                        // files. A missing .lnk file gives the generic icon at once.
                        if (File.Exists(myfilename))
                        {
                            ShellShortcut shortcut = new ShellShortcut(myfilename);   //Testing to see if shortcuts can be resolved this way.
                            // For a null targetPath, GetExtension gives null, which fails both
                            // extension tests below. The path then ends in the last else, where
                            // NoIconFound receives null. An empty targetPath gives an empty
                            // extension and takes the same route, because File.Exists and
                            // Directory.Exists are both false for it.
                            string targetPath = shortcut.Path;
                            string targetExtension = Path.GetExtension(targetPath);//guard clause
                            if (targetExtension != null && targetExtension.ToLower() == ".exe")
                            {
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    string targetName = Path.GetFileNameWithoutExtension(targetPath); //guard clause
                                    // Targets whose file name starts with "_" or "MP_" skip
                                    // IconExtractor and take the shell's associated icon. It is a
                                    // prefix test on the name without extension, so "MP_x.exe"
                                    // qualifies and "xMP_.exe" does not. targetName cannot be
                                    // null here, because the extension test above already proved
                                    // targetPath is not null.
                                    if (targetName != null && (targetName.StartsWith("_") || targetName.StartsWith("MP_")))
                                    {
                                        // Targets named with the _ or MP_ prefix skip the
                                        // extractor and its frame filter, so their icon is the
                                        // shell's, at whatever size it returns. A missing prefixed
                                        // target falls back on NoIconFound with the shortcut path.
                                        // The later fallbacks in this branch use the target path
                                        // instead.
                                        if (File.Exists(targetPath))
                                        {
                                            return System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        }
                                        else
                                        {
                                            return NoIconFound(myfilename);
                                        }
                                    }                                    
                                    // The target executable is read at index 0. From here on, the
                                    // fallbacks pass targetPath to NoIconFound. When shell32
                                    // itself fails, the shell icon of the target program, not of
                                    // the .lnk file, is tried.
                                    using (IconExtractor extractor = new IconExtractor(targetPath))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(0);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                        }
                                        catch (System.BadImageFormatException eBadImageFormatException)
                                        {
                                            //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    if (myIcons == null)
                                    {
                                        myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }

                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    // Target frames with no 16-pixel, 32-bit entry end with the
                                    // generic icon.
                                    myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    // The catch tests the target, not the shortcut. A
                                    // Win32Exception for a shortcut whose target is gone therefore
                                    // ends with the generic icon.
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                catch (System.BadImageFormatException BadImg)
                                {
                                    //This is usually:  Error converting 0x2 (2)
                                    System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                            }
                            else
                            {
                                // Picture targets reuse MakeIcon at 256 pixels. ToLower runs once
                                // for each comparison. The four tests are independent, so their
                                // order does not change the result.
                                if (targetExtension != null && (targetExtension.ToLower() == ".jpg" || targetExtension.ToLower() == ".png" || targetExtension.ToLower() == ".gif" || targetExtension.ToLower() == ".bmp"))
                                {
                                    if (File.Exists(targetPath))
                                    {
                                        using System.Drawing.Image picture = System.Drawing.Image.FromFile(targetPath);
                                        System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                else if (File.Exists(targetPath) || System.IO.Directory.Exists(targetPath))
                                {
                                    // The existence test just before means GetAttributes runs only
                                    // on a path that was found. Its Directory flag then separates
                                    // folder targets from other files.
                                    FileAttributes attr = File.GetAttributes(targetPath);
                                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                                    { //this checks to see if it's a directory

                                        try
                                        {
                                            System.Drawing.Icon myreturn = null;
                                            // Folder targets never look at the folder itself.
                                            // Every one gets shell32.dll index 4, the same entry
                                            // used for folder paths and %-names in the default
                                            // case.
                                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                            {
                                                if (extractor.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(targetPath);
                                                    return myreturn;
                                                }

                                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                                try
                                                {
                                                    myreturn = extractor.GetIcon(4);
                                                }
                                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                                {
                                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                                }
                                            }
                                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                            // Folder frames go through the same 16-pixel, 32-bit
                                            // search as everything else in this method.
                                            foreach (System.Drawing.Icon iFile in myIcons)
                                            {
                                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                                {
                                                    myreturn = iFile;
                                                    return myreturn;
                                                }
                                            }
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                        catch (System.ComponentModel.Win32Exception Win32Err)
                                        {
                                            // File.Exists is false for a directory, so for a
                                            // folder target this catch returns the generic icon.
                                            if (System.IO.File.Exists(targetPath))
                                            {
                                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                                return myreturn;
                                            }
                                            else
                                            {
                                                System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                                return myreturn;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Existing non-folder targets that are neither programs
                                        // nor pictures, such as documents, take the shell's
                                        // associated icon without frame filtering.
                                        if (System.IO.File.Exists(targetPath))
                                        {
                                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                            return myreturn;
                                        }
                                        else
                                        {
                                            System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the target is neither an existing file nor an
                                    // existing directory, including a null or empty target path.
                                    // File.Exists is false in those cases, so NoIconFound decides
                                    // the result.
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The .lnk file itself is missing, so no target is read.
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        } 
                    default:
                        if (myfilename.Contains("http://") || myfilename.Contains("https://"))
                        {			//Either way this ends up sending back the unknown web page icon.
                            try
                            {
                                System.Drawing.Icon myreturn;
                                // The web icon is index 1 of the Internet Explorer program at a
                                // fixed path. It is the same icon for every address.
                                using (IconExtractor extractor = new IconExtractor(@"C:\Program Files\Internet Explorer\iexplore.exe"))
                                {
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        // In this branch, a failed GetIcon returns the generic
                                        // icon at once instead of leaving myreturn null. That
                                        // early return is also what keeps myreturn, declared
                                        // without a value, definitely assigned for the split
                                        // below.
                                        myreturn = extractor.GetIcon(1);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                    catch (System.BadImageFormatException eBadImageFormatException)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                // The same 16-pixel, 32-bit search runs over the browser icon's
                                // frames.
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                // A web address does not name a local file, so File.Exists is
                                // normally false and this catch gives the generic icon.
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (myfilename.StartsWith("%"))
                        { //guard clause this is to fix the blank icons know that exist for Recycle Bin and personal folder
                            // A leading % is neither expanded nor looked up. Every such name gets
                            // shell32.dll index 4, whatever follows the %.
                            try
                            {
                                System.Drawing.Icon myreturn = null;
                                using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                { //same with system folder  ""C:\Windows\System32\shell32.dll"   Network computers.  @"C:\Windows\system32\imageres.dll" (Default profile picture)
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        myreturn = extractor.GetIcon(4);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                // File.Exists sees the literal text, % signs included, not an
                                // expanded path.
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (File.Exists(myfilename) || System.IO.Directory.Exists(myfilename))
                        {
                            // Real paths are split by attribute. Folders get the shell32 entry,
                            // and files get the shell's associated icon.
                            FileAttributes attr = File.GetAttributes(myfilename);
                            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                            { //this checks to see if it's a directory
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    // Folder paths take shell32.dll index 4, the same entry used
                                    // for %-names and for folder shortcut targets.
                                    using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(myfilename);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(4);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    // File.Exists is false for a directory, so a folder path that
                                    // fails here gets the generic icon.
                                    if (System.IO.File.Exists(myfilename))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }
                                }
                            }
                            else
                            {
                                // Existing files with an unlisted extension, such as .txt, .pdf or
                                // .jpeg, take the shell's associated icon without frame filtering.
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                // Neither a file nor a folder exists at this path, so the generic
                                // icon is returned.
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                }
            }
            else
            {   //This case should never be hit, but hitting null is definitely better than going boom. (You can make the System.NullReferenceException go away this way)
                // A null path returns null here. NoIconFound can also return null, so callers of
                // this method must accept a null icon.
                return null;
            }
            // Reached only through the break in the picture case, when the picture file does not
            // exist. Every other case returns inside the switch.
            return NoIconFound(myfilename);
        }

        /// <summary>
        /// Uses the same dispatch as Get16xIcon, but every frame search first tries a 32-pixel,
        /// 32-bit frame and only then a 16-pixel one. The .ico case, shortcuts to non-program
        /// targets, plain files and pictures behave as in Get16xIcon: shell icons are returned
        /// unfiltered, and pictures become 256-pixel icons. Example: an executable whose first icon
        /// holds 48-, 32- and 16-pixel 32-bit frames yields the 32-pixel frame here, while
        /// Get16xIcon yields the 16-pixel one.
        /// </summary>
        public static System.Drawing.Icon Get32xIcon(string myfilename)
        {
            string fileExtension = Path.GetExtension(myfilename);  //prevents direcories that end in .exe from being recognized incorrectly.
            if (!(fileExtension == null))
            {
                switch (fileExtension.ToLower())
                {
                    case ".exe":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(myfilename))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }

                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    myreturn = extractor.GetIcon(0);
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                }
                                catch (System.BadImageFormatException eBadImageFormatException)
                                {
                                    //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }

                            // The first pass looks for 32 pixels. The first matching frame in
                            // split order is returned.
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            // Falls back to 16 pixels only when no 32-pixel, 32-bit frame exists.
                            // An icon whose only 32-bit frame is 24 pixels wide gets the generic
                            // icon, since no other widths are tried.
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    case ".bmp":
                    case ".gif":
                    case ".png":
                    case ".jpg":
                        if (File.Exists(myfilename))
                        {
                            using System.Drawing.Image picture = System.Drawing.Image.FromFile(myfilename);
                            // Still 256, not 32. Pictures come out at the same size from every
                            // method in this class.
                            System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                            return myreturn;
                        }
                        // As in Get16xIcon, a missing picture leaves the switch and reaches the
                        // final generic-icon return.
                        break;
                    case ".library-ms":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\imageres.dll"))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    // The word order, first-match rule and imageres.dll indexes
                                    // are the same as in Get16xIcon. Only the frame search after
                                    // the split differs.
                                    if (myfilename.Contains("Documents"))  //May work on 7 and (7 like builds on 10)
                                    {
                                        myreturn = extractor.GetIcon(188);
                                    }
                                    else if (myfilename.Contains("Music"))
                                    {
                                        myreturn = extractor.GetIcon(190);
                                    }
                                    else if (myfilename.Contains("Pictures"))
                                    {
                                        myreturn = extractor.GetIcon(189);
                                    }
                                    else if (myfilename.Contains("Podcasts"))
                                    {   //This icon only works on systems that with Windows Media Player, so we can only use this icon if the dll exits.
                                        // Only a Podcasts library reads the optional Zune file.
                                        // When that file is absent, myreturn keeps its null start
                                        // value and the null split gives the generic icon.
                                        if (File.Exists(@"C:\Program Files\Zune\ZuneResources.dll"))
                                        {
                                            using (IconExtractor extractorZune = new IconExtractor(@"C:\Program Files\Zune\ZuneResources.dll"))
                                            {
                                                if (extractorZune.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(myfilename);
                                                    return myreturn;
                                                }

                                                // Index 0 of the optional file, as in Get16xIcon. A
                                                // 32-pixel frame from it is now preferred.
                                                myreturn = extractorZune.GetIcon(0);
                                            }
                                        }
                                    }
                                    else if (myfilename.Contains("Videos"))
                                    {
                                        myreturn = extractor.GetIcon(191);
                                    }
                                    else
                                    {
                                        myreturn = extractor.GetIcon(195);
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            // Library frames are searched for 32 pixels first, then 16.
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    case ".ico":
                        {
                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                            return myreturn;
                        }
                    case ".lnk":
                        if (File.Exists(myfilename))
                        {
                            ShellShortcut shortcut = new ShellShortcut(myfilename);   //Testing to see if shortcuts can be resolved this way.
                            string targetPath = shortcut.Path;
                            string targetExtension = Path.GetExtension(targetPath);//guard clause
                            if (targetExtension != null && targetExtension.ToLower() == ".exe")
                            {
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    string targetName = Path.GetFileNameWithoutExtension(targetPath); //guard clause
                                    // Prefixed targets return the shell icon directly, so the
                                    // 32-pixel preference does not apply to them.
                                    if (targetName != null && (targetName.StartsWith("_") || targetName.StartsWith("MP_")))
                                    {
                                        if (File.Exists(targetPath))
                                        {
                                            return System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        }
                                        else
                                        {
                                            return NoIconFound(myfilename);
                                        }
                                    }                                  
                                    // Executable targets of shortcuts are searched for 32 pixels
                                    // and then 16, like executables given directly. The fallbacks
                                    // in this branch use targetPath.
                                    using (IconExtractor extractor = new IconExtractor(targetPath))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(0);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                        }
                                        catch (System.BadImageFormatException eBadImageFormatException)
                                        {
                                            //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    if (myIcons == null)
                                    {
                                        myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }

                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                catch (System.BadImageFormatException BadImg)
                                {
                                    //This is usually:  Error converting 0x2 (2)
                                    System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                            }
                            else
                            {
                                if (targetExtension != null && (targetExtension.ToLower() == ".jpg" || targetExtension.ToLower() == ".png" || targetExtension.ToLower() == ".gif" || targetExtension.ToLower() == ".bmp"))
                                {
                                    if (File.Exists(targetPath))
                                    {
                                        using System.Drawing.Image picture = System.Drawing.Image.FromFile(targetPath);
                                        System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                else if (File.Exists(targetPath) || System.IO.Directory.Exists(targetPath))
                                {
                                    FileAttributes attr = File.GetAttributes(targetPath);
                                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                                    { //this checks to see if it's a directory

                                        try
                                        {
                                            System.Drawing.Icon myreturn = null;
                                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                            {
                                                if (extractor.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(targetPath);
                                                    return myreturn;
                                                }

                                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                                try
                                                {
                                                    myreturn = extractor.GetIcon(4);
                                                }
                                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                                {
                                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                                }
                                            }
                                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                            // Folder targets here also prefer a 32-pixel frame of
                                            // the shell32 entry.
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons)
                                            {
                                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                                {
                                                    myreturn = iFile;
                                                    return myreturn;
                                                }
                                            }
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                        catch (System.ComponentModel.Win32Exception Win32Err)
                                        {
                                            if (System.IO.File.Exists(targetPath))
                                            {
                                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                                return myreturn;
                                            }
                                            else
                                            {
                                                System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                                return myreturn;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (System.IO.File.Exists(targetPath))
                                        {
                                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                            return myreturn;
                                        }
                                        else
                                        {
                                            System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                    }
                                }
                                else
                                {
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                            }
                        }
                        else
                        {
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    default:
                        // The default case follows the same order as Get16xIcon's: web address, %,
                        // folder, file, then the generic icon.
                        if (myfilename.Contains("http://") || myfilename.Contains("https://"))
                        {			//Either way this ends up sending back the unknown web page icon.
                            try
                            {
                                System.Drawing.Icon myreturn;
                                using (IconExtractor extractor = new IconExtractor(@"C:\Program Files\Internet Explorer\iexplore.exe"))
                                {
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        myreturn = extractor.GetIcon(1);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                    catch (System.BadImageFormatException eBadImageFormatException)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                // The browser icon's frames are searched for 32 pixels first.
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (myfilename.StartsWith("%"))
                        { //guard clause this is to fix the blank icons know that exist for Recycle Bin and personal folder
                            // %-names get the same shell32 index 4 entry, now at 32 pixels when it
                            // has such a frame.
                            try
                            {
                                System.Drawing.Icon myreturn = null;
                                using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                { //same with system folder  ""C:\Windows\System32\shell32.dll"   Network computers.  @"C:\Windows\system32\imageres.dll" (Default profile picture)
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        myreturn = extractor.GetIcon(4);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (File.Exists(myfilename) || System.IO.Directory.Exists(myfilename))
                        {
                            FileAttributes attr = File.GetAttributes(myfilename);
                            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                            { //this checks to see if it's a directory
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(myfilename);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(4);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    if (System.IO.File.Exists(myfilename))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }
                                }
                            }
                            else
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                }
            }
            else
            {   //This case should never be hit, but hitting null is definitely better than going boom. (You can make the System.NullReferenceException go away this way)
                // A null path gives null, as in Get16xIcon.
                return null;
            }
            // Only the missing-picture break reaches this line.
            return NoIconFound(myfilename);
        }


        /// <summary>
        /// Uses the same dispatch again, but picks the largest 32-bit frame. Widths 256, 128, 96,
        /// 64, 48, 32 and 16 are tried in that order, and each pass returns the first matching
        /// frame. Sizes outside this list, such as 24 or 40 pixels, are never chosen, even when
        /// they are the only 32-bit frames. Example: frames of 256 pixels at 8 bits, 48 at 32 bits
        /// and 16 at 32 bits give the 48-pixel frame, because the 256-pixel one fails the bit-depth
        /// test.
        /// </summary>
        public static System.Drawing.Icon GetIcon(string myfilename)
        {
            string fileExtension = Path.GetExtension(myfilename);  //prevents direcories that end in .exe from being recognized incorrectly.
            if (!(fileExtension == null))
            {
                switch (fileExtension.ToLower())
                {
                    case ".exe":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(myfilename))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }

                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    myreturn = extractor.GetIcon(0);
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                }
                                catch (System.BadImageFormatException eBadImageFormatException)
                                {
                                    //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }

                            // Widths are tried from 256 down. Because && short-circuits,
                            // GetIconBitDepth runs only for frames whose width matches the current
                            // pass. Each frame is therefore saved to a stream at most once across
                            // all seven passes.
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            // 48 is tried only after 256, 128, 96 and 64 have found nothing.
                            // Widths not in the list, such as 24, 40 or 72, are skipped entirely.
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            // 16 is the last size. An icon whose 32-bit frames all have unlisted
                            // widths ends with the generic icon.
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    case ".bmp":
                    case ".gif":
                    case ".png":
                    case ".jpg":
                        if (File.Exists(myfilename))
                        {
                            using System.Drawing.Image picture = System.Drawing.Image.FromFile(myfilename);
                            // Pictures are made at 256 pixels, the top of the size list above.
                            System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                            return myreturn;
                        }
                        break;
                    case ".library-ms":
                        try
                        {
                            System.Drawing.Icon myreturn = null;
                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\imageres.dll"))
                            {
                                if (extractor.IconCount == 0)
                                {
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                try
                                {
                                    // Uses the same words, order and imageres.dll indexes as the
                                    // other two methods.
                                    if (myfilename.Contains("Documents"))  //May work on 7 and (7 like builds on 10)
                                    {
                                        myreturn = extractor.GetIcon(188);
                                    }
                                    else if (myfilename.Contains("Music"))
                                    {
                                        myreturn = extractor.GetIcon(190);
                                    }
                                    else if (myfilename.Contains("Pictures"))
                                    {
                                        myreturn = extractor.GetIcon(189);
                                    }
                                    else if (myfilename.Contains("Podcasts"))
                                    {   //This icon only works on systems that with Windows Media Player, so we can only use this icon if the dll exits.
                                        // When the optional Zune file is absent, nothing is
                                        // assigned, and the null split of myreturn gives the
                                        // generic icon.
                                        if (File.Exists(@"C:\Program Files\Zune\ZuneResources.dll"))
                                        {
                                            using (IconExtractor extractorZune = new IconExtractor(@"C:\Program Files\Zune\ZuneResources.dll"))
                                            {
                                                if (extractorZune.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(myfilename);
                                                    return myreturn;
                                                }
                                                myreturn = extractorZune.GetIcon(0);
                                            }
                                        }
                                    }
                                    else if (myfilename.Contains("Videos"))
                                    {
                                        myreturn = extractor.GetIcon(191);
                                    }
                                    else
                                    {
                                        myreturn = extractor.GetIcon(195);
                                    }
                                }
                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                {
                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                }
                            }
                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                            if (myIcons == null)
                            {
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            // Library frames get the full 256-to-16 search.
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                            {
                                myreturn = iFile;
                                return myreturn;
                            }
                            foreach (System.Drawing.Icon iFile in myIcons)
                            {
                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                            }
                            myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                        catch (System.ComponentModel.Win32Exception Win32Err)
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        catch (System.BadImageFormatException BadImg)
                        {
                            //This is usually:  Error converting 0x2 (2)
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    case ".ico":
                        {
                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                            return myreturn;
                        }
                    case ".lnk":
                        if (File.Exists(myfilename))
                        {
                            ShellShortcut shortcut = new ShellShortcut(myfilename);   //Testing to see if shortcuts can be resolved this way.
                            string targetPath = shortcut.Path;
                            string targetExtension = Path.GetExtension(targetPath);//guard clause
                            if (targetExtension != null && targetExtension.ToLower() == ".exe")
                            {
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    string targetName = Path.GetFileNameWithoutExtension(targetPath); //guard clause
                                    // Prefixed program targets bypass the size search in this
                                    // method too.
                                    if (targetName != null && (targetName.StartsWith("_") || targetName.StartsWith("MP_")))
                                    {
                                        if (File.Exists(targetPath))
                                        {
                                            return System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        }
                                        else
                                        {
                                            return NoIconFound(myfilename);
                                        }
                                    }                                    
                                    using (IconExtractor extractor = new IconExtractor(targetPath))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(0);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                        }
                                        catch (System.BadImageFormatException eBadImageFormatException)
                                        {
                                            //We consistently get some simple BadImageFormatExceptions (ignore it and move on)
                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    if (myIcons == null)
                                    {
                                        myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }

                                    // Program targets of shortcuts use the full 256-to-16 search.
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                catch (System.BadImageFormatException BadImg)
                                {
                                    //This is usually:  Error converting 0x2 (2)
                                    System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                    return myreturn;
                                }
                            }
                            else
                            {
                                if (targetExtension != null && (targetExtension.ToLower() == ".jpg" || targetExtension.ToLower() == ".png" || targetExtension.ToLower() == ".gif" || targetExtension.ToLower() == ".bmp"))
                                {   //Not sure this case would ever occur
                                    if (File.Exists(targetPath))
                                    {
                                        using System.Drawing.Image picture = System.Drawing.Image.FromFile(targetPath);
                                        System.Drawing.Icon myreturn = MakeIcon(picture, 256, true);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                                else if (File.Exists(targetPath) || System.IO.Directory.Exists(targetPath))
                                {
                                    FileAttributes attr = File.GetAttributes(targetPath);
                                    if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                                    { //this checks to see if it's a directory

                                        try
                                        {
                                            System.Drawing.Icon myreturn = null;
                                            // Folder shortcut targets take shell32 index 4 and
                                            // then the full size search.
                                            using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                            {
                                                if (extractor.IconCount == 0)
                                                {
                                                    myreturn = NoIconFound(targetPath);
                                                    return myreturn;
                                                }

                                                // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                                try
                                                {
                                                    myreturn = extractor.GetIcon(4);
                                                }
                                                catch (System.ComponentModel.Win32Exception eWin32Exception)
                                                {
                                                    //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                                }
                                            }
                                            //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                            System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                            {
                                                myreturn = iFile;
                                                return myreturn;
                                            }
                                            foreach (System.Drawing.Icon iFile in myIcons)
                                            {
                                                if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                                {
                                                    myreturn = iFile;
                                                    return myreturn;
                                                }
                                            }
                                            myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                        catch (System.ComponentModel.Win32Exception Win32Err)
                                        {
                                            if (System.IO.File.Exists(targetPath))
                                            {
                                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                                return myreturn;
                                            }
                                            else
                                            {
                                                System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                                return myreturn;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (System.IO.File.Exists(targetPath))
                                        {
                                            System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                            return myreturn;
                                        }
                                        else
                                        {
                                            System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                            return myreturn;
                                        }
                                    }
                                }
                                else
                                {
                                    if (System.IO.File.Exists(targetPath))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(targetPath);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(targetPath);
                                        return myreturn;
                                    }
                                }
                            }
                        }
                        else
                        {
                            System.Drawing.Icon myreturn = NoIconFound(myfilename);
                            return myreturn;
                        }
                    default:
                        // The default case keeps the same order as in the other two methods.
                        if (myfilename.Contains("http://") || myfilename.Contains("https://"))
                        {			//Either way this ends up sending back the unknown web page icon.
                            try
                            {
                                System.Drawing.Icon myreturn;
                                using (IconExtractor extractor = new IconExtractor(@"C:\Program Files\Internet Explorer\iexplore.exe"))
                                {
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        myreturn = extractor.GetIcon(1);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                    catch (System.BadImageFormatException eBadImageFormatException)
                                    {
                                        return NoIconFound(myfilename);
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                // The browser icon is searched from 256 down, like any other icon.
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (myfilename.StartsWith("%"))
                        { //guard clause this is to fix the blank icons know that exist for Recycle Bin and personal folder
                            try
                            {
                                System.Drawing.Icon myreturn = null;
                                using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                { //same with system folder  ""C:\Windows\System32\shell32.dll"   Network computers.  @"C:\Windows\system32\imageres.dll" (Default profile picture)
                                    if (extractor.IconCount == 0)
                                    {
                                        myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }

                                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                    try
                                    {
                                        myreturn = extractor.GetIcon(4);
                                    }
                                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                                    {
                                        //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)
                                    }
                                }
                                //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                {
                                    myreturn = iFile;
                                    return myreturn;
                                }
                                foreach (System.Drawing.Icon iFile in myIcons)
                                {
                                    if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                }
                                myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                            catch (System.ComponentModel.Win32Exception Win32Err)
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                            catch (System.BadImageFormatException BadImg)
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                        else if (File.Exists(myfilename) || System.IO.Directory.Exists(myfilename))
                        {
                            FileAttributes attr = File.GetAttributes(myfilename);
                            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                            { //this checks to see if it's a directory
                                try
                                {
                                    System.Drawing.Icon myreturn = null;
                                    using (IconExtractor extractor = new IconExtractor(@"C:\Windows\System32\shell32.dll"))
                                    {
                                        if (extractor.IconCount == 0)
                                        {
                                            myreturn = NoIconFound(myfilename);
                                            return myreturn;
                                        }

                                        // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                                        try
                                        {
                                            myreturn = extractor.GetIcon(4);
                                        }
                                        catch (System.ComponentModel.Win32Exception eWin32Exception)
                                        {
                                            //We know there are some exceptions, but this seems to work fine (but loses the Access Denied Exception)

                                        }
                                    }
                                    //To make things easy for everyone else I want it always in a reasonable (inefficient) format again
                                    System.Drawing.Icon[] myIcons = IconExtractor.SplitIcon(myreturn);
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 256 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 128 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 96 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 64 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 48 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                                    {
                                        myreturn = iFile;
                                        return myreturn;
                                    }
                                    foreach (System.Drawing.Icon iFile in myIcons)
                                    {
                                        if (iFile.Width == 16 && IconHarvester.GetIconBitDepth(iFile) == 32)
                                        {
                                            myreturn = iFile;
                                            return myreturn;
                                        }
                                    }
                                    myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                                catch (System.ComponentModel.Win32Exception Win32Err)
                                {
                                    if (System.IO.File.Exists(myfilename))
                                    {
                                        System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                        return myreturn;
                                    }
                                    else
                                    {
                                        System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                        return myreturn;
                                    }
                                }
                            }
                            else
                            {
                                if (System.IO.File.Exists(myfilename))
                                {
                                    System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                    return myreturn;
                                }
                                else
                                {
                                    System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                    return myreturn;
                                }
                            }
                        }
                        else
                        {
                            if (System.IO.File.Exists(myfilename))
                            {
                                System.Drawing.Icon myreturn = System.Drawing.Icon.ExtractAssociatedIcon(myfilename);
                                return myreturn;
                            }
                            else
                            {
                                System.Drawing.Icon myreturn = NoIconFound(myfilename);
                                return myreturn;
                            }
                        }
                }
            }
            else
            {   //This case should never be hit, but hitting null is definitely better than going boom. (You can make the System.NullReferenceException go away this way)
                // A null path gives a null result.
                return null;
            }
            // A missing picture file gives the generic icon.
            return NoIconFound(myfilename);
        }

        /// <summary>
        /// Builds the generic fallback icon from shell32.dll index 0, choosing its first 32-pixel
        /// and then its first 16-pixel 32-bit frame. myname plays no part in the generic icon. It
        /// matters only when that lookup fails: then the shell's associated icon of myname is
        /// returned if the file exists, and otherwise the result is null. Through this call, each
        /// method above can pass a null icon on to its caller.
        /// </summary>
        public static System.Drawing.Icon NoIconFound(string myname)
        {
            try
            {
                System.Drawing.Icon myreturn;
                // Every other method falls back here, and this method has no further fallback of
                // its own. Its failures go to the shell icon of myname or to null.
                using (IconExtractor extractor = new IconExtractor(@"C:\Windows\system32\shell32.dll"))
                { //this dll is basically uber-important
                    if (extractor.IconCount == 0)
                    {
                        // shell32.dll reports no icons. A null or missing myname gives null, since
                        // File.Exists is false for both.
                        if (System.IO.File.Exists(myname))
                        {
                            return System.Drawing.Icon.ExtractAssociatedIcon(myname);
                        }
                        else
                        {
                            return null;
                        }
                    }

                    // ErrorCode 0 is much nicer to work with than ErrorCode -1, so any error returns null.
                    try
                    {
                        myreturn = extractor.GetIcon(0); //this is that 0 index
                    }
                    catch (System.ComponentModel.Win32Exception eWin32Exception)
                    {
                        // Only Win32Exception is handled around GetIcon. It returns at once,
                        // skipping the split.
                        if (System.IO.File.Exists(myname))
                        {
                            return System.Drawing.Icon.ExtractAssociatedIcon(myname);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                //Those of us not doing this the hard way want something easy to work with
                System.Drawing.Icon[] frames = IconExtractor.SplitIcon(myreturn);
                // The 32-pixel frame comes first even when the caller was Get16xIcon. A 16-pixel
                // request that falls back here can therefore receive a 32-pixel generic icon, and
                // GetIcon's callers get at most 32 pixels from this path.
                foreach (System.Drawing.Icon frame in frames.Where(i => i.Width == 32 && IconHarvester.GetIconBitDepth(i) == 32))
                {
                    return frame;
                }
                foreach (System.Drawing.Icon frame in frames.Where(i => i.Width == 16 && IconHarvester.GetIconBitDepth(i) == 32))
                {
                    return frame;
                }
                // shell32's first icon has neither width at 32 bits, so the shell icon of myname
                // is tried before returning null.
                if (System.IO.File.Exists(myname))
                {
                    return System.Drawing.Icon.ExtractAssociatedIcon(myname);
                }
                else
                {
                    return null;
                }
            }
            catch (System.ComponentModel.Win32Exception Win32Err)
            {
                // A Win32Exception from opening shell32 or splitting its icon ends the same way as
                // the other failures in this method.
                if (System.IO.File.Exists(myname))
                {
                    return System.Drawing.Icon.ExtractAssociatedIcon(myname);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Draws img into a new size-by-size bitmap and converts the result to an Icon. With
        /// keepAspectRatio, a non-square image is scaled to fit and centred, and the rest of the
        /// square keeps the new bitmap's initial pixels. Otherwise, or for a square source, the
        /// image is stretched to fill the square. The caller keeps ownership of img. The bitmap and
        /// graphics are disposed when the method returns, after the icon has been cloned.
        /// </summary>
        public static System.Drawing.Icon MakeIcon(System.Drawing.Image img, int size, bool keepAspectRatio)
        {
            using System.Drawing.Bitmap square = new System.Drawing.Bitmap(size, size); // create new bitmap
            using System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(square); // allow drawing to it

            // x and y give the top-left corner of the drawn area inside the square; width and
            // height give its size.
            int x, y, height, width;
            //Instead of discarding the second part of condition we can use it to determine whether original image is square.
            //If original is already square we don't need to resize it again
            if (!keepAspectRatio || (img.Height == img.Width))
            { // plain resize
                // Stretch to fill. This applies when the ratio is not kept or the source is
                // already square, so a 100x100 image becomes 256x256 with no margin.
                x = y = 0;
                width = height = size;
            }
            else
            {
                // keep aspect ratio by resizing to a rectangle
                float ratio = (float)img.Width / (float)img.Height;
                // ratio cannot be exactly 1 here, since equal sides were handled above. The else
                // branch below is therefore only for images taller than wide.
                if (ratio > 1.0f)
                {
                    width = size;
                    // Wider than tall: full width, reduced height, centred vertically. With size
                    // 256 and a 400x200 image, ratio 2.0 gives height 128 and y (256 - 128) / 2 =
                    // 64. The int cast truncates, so a 300x200 image gives ratio 1.5, height 170
                    // from 170.67, and y 43.
                    height = (int)(size / ratio);
                    x = 0;
                    y = (size - height) / 2;
                }
                else
                {
                    width = (int)(size * ratio);
                    height = size;
                    y = 0;
                    // Taller than wide: full height, reduced width, centred horizontally. A
                    // 200x400 image gives ratio 0.5, width 128 and x 64. A 200x300 image gives
                    // width 170 from 170.67 and x 43.
                    x = (size - width) / 2;
                }
            }

            // Ensure the best possible quality image
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Both settings are made before DrawImage, because they affect only drawing done after
            // they are set.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Pixels outside the drawn rectangle keep the new bitmap's initial value, and these
            // form the margins of a letterboxed picture. Flush then pushes any pending drawing
            // into the bitmap before the icon handle is taken.
            g.DrawImage(img, x, y, width, height);
            g.Flush();

            // GetHicon builds a GDI icon handle from the finished bitmap. Drawing has to be complete
            // and flushed before this line, because later changes to square are not seen by the
            // icon. The returned Icon is a copy that owns its handle, so the built one is destroyed.
            IntPtr hIcon = square.GetHicon();
            System.Drawing.Icon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }
        /// <summary>
        /// Reports the bits per pixel recorded in the first directory entry of the icon's saved ICO
        /// data. For an icon holding one frame, this is that frame's depth; for a multi-frame icon,
        /// only the first entry is described. Every frame search in this class compares the result
        /// with 32.
        /// </summary>
        public static int GetIconBitDepth(System.Drawing.Icon icon)
        {
            byte[] data;
            using (MemoryStream stream = new MemoryStream())
            {
                if (icon != null)
                {
                    // Icon.Save writes the icon in ICO file format, which is what gives the fixed
                    // offset below its meaning.
                    icon.Save(stream);
                }
                data = stream.ToArray();
            }
            // Offset 12 is the 6-byte ICO header plus 6 bytes into the first 16-byte directory
            // entry, where its bit-count field sits. A 32-bit frame stores the bytes 0x20 0x00
            // there, which read as 32 on a little-endian machine. An 8-bit palette frame gives 8.
            return BitConverter.ToInt16(data, 12);
        }
    }
}
