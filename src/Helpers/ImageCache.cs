/*
 * Caches file icons by lower-cased extension in a shared static dictionary, so files of the same
 * type reuse one image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Cache;
using System.Windows.Media;
using System.Windows;  

namespace RetroUIStart.Helpers
{
    public static class ImageCache
    {
        public static Dictionary<string, ImageSource> ImageList = new Dictionary<string,ImageSource>();

        public static ImageSource GetImage(string fullpath)
        {
            string ext = Path.GetExtension(fullpath);
            if (ext != null)
                ext = ext.ToLower();

            switch (ext)
            {
                case null:
                    break;
                default:
                    if (ImageList.ContainsKey(ext))
                        return ImageList[ext];
                    break;
            }

            ImageSource image = GetIconFn.GetIconDll(fullpath);

            // Files with no extension, .exe, .lnk and .ico are never cached, so each call fetches
            // a new icon for them; two .txt files, by contrast, share one entry.
            if ((ext != "") && (ext != ".exe") && (ext != ".lnk") && (ext != ".ico") && (ext != null))
            {
                ImageList.Add(ext, image);
            }

            return image;
        }
    }
}
