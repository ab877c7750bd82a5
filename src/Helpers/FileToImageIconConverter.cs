/*
 * Holds one file path and a requested icon size, and on first read of Icon builds a WPF image of
 * that file's icon and keeps it for later reads. A size of 16 or 32 picks IconHarvester's matching
 * getter, and any other size uses its default getter. A Win32Exception or NullReferenceException
 * during that work falls back to the icon associated with the file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Win32;

namespace RetroUIStart.Helpers
{
    public class FileToImageIconConverter
    {
        private readonly string filePath;
        private readonly int iconsize;
        /// <summary>
        /// Stays null until an icon is built; while it is null, each read of Icon tries again.
        /// </summary>
        private ImageSource icon;

        public FileToImageIconConverter(string fPath, int isize)
        {
            filePath = fPath;
            iconsize = isize;
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public ImageSource Icon
        {
            get
            {
                // A missing file, or a failure that leaves icon null, makes every read repeat the
                // work and return null.
                if (icon == null && File.Exists(FilePath))
                {
                    #region using IconHarvester

                    // https://iconharvester.codeplex.com
                    try
                    {
                        // E.g. an iconsize of 48 falls to the default case and calls
                        // IconHarvester.GetIcon.
                        switch (iconsize)
                        {
                            case 16:
                                using (Icon sysIcon = IconHarvester.Get16xIcon(FilePath))
                                {
                                    // The Icon is disposed when the using block ends, after
                                    // CreateBitmapSourceFromHIcon has returned the image source
                                    // built from its handle.
                                    icon = Imaging.CreateBitmapSourceFromHIcon(
                                        sysIcon.Handle,
                                        System.Windows.Int32Rect.Empty,
                                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                }
                                break;

                            case 32:
                                using (Icon sysIcon = IconHarvester.Get32xIcon(FilePath))
                                {
                                    icon = Imaging.CreateBitmapSourceFromHIcon(
                                        sysIcon.Handle,
                                        System.Windows.Int32Rect.Empty,
                                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                }
                                break;

                            default:
                                using (Icon sysIcon = IconHarvester.GetIcon(FilePath))
                                {
                                    icon = Imaging.CreateBitmapSourceFromHIcon(
                                        sysIcon.Handle,
                                        System.Windows.Int32Rect.Empty,
                                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                }
                                break;
                        }
                    }
                    catch (System.ComponentModel.Win32Exception e)
                    {
                        // Fallback for Win32Exception; the same extraction repeats for
                        // NullReferenceException below, while any other exception type propagates
                        // to the reader.
                        using (Icon sysIcon = System.Drawing.Icon.ExtractAssociatedIcon(FilePath))
                        {
                            // A null result leaves icon null.
                            if (sysIcon != null)
                                icon = Imaging.CreateBitmapSourceFromHIcon(
                                    sysIcon.Handle,
                                    System.Windows.Int32Rect.Empty,
                                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }
                    }
                    catch (NullReferenceException e)
                    {
                        using (Icon sysIcon = System.Drawing.Icon.ExtractAssociatedIcon(FilePath))
                        {
                            if (sysIcon != null)
                                icon = Imaging.CreateBitmapSourceFromHIcon(
                                    sysIcon.Handle,
                                    System.Windows.Int32Rect.Empty,
                                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }
                    }

                    #endregion using IconHarvester
                }
                // Null when the file is missing or no icon could be made.
                return icon;
            }
        }
    }
}
