/*
 * Converts the shell icon of an existing file or folder into a 32 by 32 WPF ImageSource, trying
 * the large icon first and the small one if that conversion throws. Returns null for a missing
 * path or when both attempts fail.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RetroUIStart.Helpers
{
    public static class GetIconFn
    {
        public static ImageSource GetIconDll(string fileName)
        {
                // Remains null unless a conversion succeeds.
                ImageSource iconImage = null;

                //Get icon
                if (File.Exists(fileName) || Directory.Exists(fileName))
                {
                    // Disposing releases the icon once its bitmap has been built.
                    using (Icon appIcon = GetIconShell.GetLargeIcon(fileName))
                    {
                        try
                        {
                            // Int32Rect.Empty takes the whole icon, which is scaled to 32 by 32.
                            iconImage =
                                Imaging.CreateBitmapSourceFromHIcon
                                    (
                                        appIcon.Handle, Int32Rect.Empty,
                                        BitmapSizeOptions.FromWidthAndHeight(32, 32)
                                    );
                        }

                        catch
                        {
                            // Any exception from the large icon's conversion, including one from
                            // reading Handle, lands here and retries with the small icon at the
                            // same size.
                            using (Icon appIconSmall = GetIconShell.GetSmallIcon(fileName))
                            {
                                try
                                {
                                    iconImage =
                                        Imaging.
                                                CreateBitmapSourceFromHIcon
                                                (
                                                    appIconSmall.Handle,
                                                    Int32Rect.Empty,
                                                    BitmapSizeOptions.FromWidthAndHeight(32, 32)
                                                );
                                }
                                catch
                                {
                                    // Swallowing this second failure leaves the caller a null
                                    // image instead of an exception.
                                    iconImage = null;
                                }
                            }
                        }
                    }
                }
                return iconImage;
            }
        }
}
