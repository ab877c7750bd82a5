/*
 * Reads the desktop window manager's colorization color through a dwmapi export imported by
 * ordinal and turns it into WPF brushes, either with its own alpha or forced opaque. Also parses
 * "#AARRGGBB" and "#RRGGBB" strings into brushes, falling back to white on bad input, and
 * "#AARRGGBB" strings into colors with no fallback.
 */
using System;
using System.Data;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using PixelLab.Wpf;                 //doc: http://pixellab.codeplex.com/documentation?referringTitle=Documentation





namespace RetroUIStart.Helpers
{
    /// <summary>
    /// converting DWM Colorization to Useful Colors
    /// http://www.pinvoke.net/default.aspx/dwmapi/DwmGetColorizationParameters.html
    /// http://www.codeproject.com/Tips/36416/WPF-Getting-DWM-color-for-Vista.aspx
    /// </summary>
    public static class DWMColor
    {
        /// <summary>
        /// Imported by ordinal rather than by name; the native side fills the struct in place, so
        /// its fields must keep their order and uint size.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "#127")]
        static extern void DwmGetColorizationParameters(ref DWMCOLORIZATIONPARAMS dp);

        // public method
        public static SolidColorBrush getDWMBackgroundColor()
        {
            DWMCOLORIZATIONPARAMS dp = new DWMCOLORIZATIONPARAMS();
            DwmGetColorizationParameters(ref dp);
            // ColorizationColor packs 0xAARRGGBB; on a little-endian machine GetBytes yields blue,
            // green, red, alpha, e.g. 0xC40078D7 gives bytes D7, 78, 00, C4, so alpha is C4.
            var bytes = BitConverter.GetBytes(dp.ColorizationColor);
            Color clr = Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
            return new SolidColorBrush(clr);
        }

        public static SolidColorBrush getDWMOpaqueBGColor()
        {
            DWMCOLORIZATIONPARAMS dp = new DWMCOLORIZATIONPARAMS();
            DwmGetColorizationParameters(ref dp);
            var bytes = BitConverter.GetBytes(dp.ColorizationColor);
            // Same color with alpha replaced by 255, so the example above becomes fully opaque.
            Color clr = Color.FromArgb(255, bytes[2], bytes[1], bytes[0]); // force 255
            return new SolidColorBrush(clr);
        }

        public static SolidColorBrush GetColorBrushFromHex(string myColor)
        {
            try
            {
                // The first character is dropped whatever it is; a null string throws here and,
                // after the second try also throws, ends in white.
                string hex = myColor.Substring(1); // get rid of the # symbol
                // Convert the hex numbers into Int32 numbers
                if (hex.Length == 8)
                {
                    // E.g. "#80FF0000" gives alpha 128, red 255, green 0, blue 0.
                    byte a = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    byte r = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    byte g = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    byte b = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    return new SolidColorBrush(Color.FromArgb(a, r, g, b));
                }
                else if (hex.Length == 6)
                {
                    // Six digits give an opaque color; any count other than six or eight returns
                    // white at once without throwing, so "#FFF" gives white.
                    byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                    return new SolidColorBrush(Color.FromRgb(r, g, b));
                }
                else
                    return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
            catch (Exception ex)
            {
                // Reached only when the first parse throws; this retry reads eight digits as ARGB
                // and any other count as RGB, and a second failure returns white.
                try
                {
                    string hex = myColor.Substring(1); // get rid of the # symbol
                    // Convert the hex numbers into Int32 numbers
                    if (hex.Length == 8)
                    {
                        var a = Convert.ToByte(hex.Substring(0, 2), 16);
                        var r = Convert.ToByte(hex.Substring(2, 2), 16);
                        var g = Convert.ToByte(hex.Substring(4, 2), 16);
                        var b = Convert.ToByte(hex.Substring(6, 2), 16);
                        return new SolidColorBrush(Color.FromArgb(a, r, g, b));
                    }
                    else
                    {
                        var r = Convert.ToByte(hex.Substring(0, 2), 16);
                        var g = Convert.ToByte(hex.Substring(2, 2), 16);
                        var b = Convert.ToByte(hex.Substring(4, 2), 16);
                        return new SolidColorBrush(Color.FromRgb(r, g, b));
                    }
                }
                catch(Exception ex2)
                {
                    return new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
            }
        }

        public static Color GetColorFromHex(string myColor)
        {
            // Nothing is caught here: the string must be at least nine characters, "#" plus eight
            // hex digits, or Substring or Convert.ToByte throws to the caller; e.g. "#FF102030"
            // gives alpha 255, red 16, green 32, blue 48.
            var a = Convert.ToByte(myColor.Substring(1, 2), 16);
            var r = Convert.ToByte(myColor.Substring(3, 2), 16);
            var g = Convert.ToByte(myColor.Substring(5, 2), 16);
            var b = Convert.ToByte(myColor.Substring(7, 2), 16);
            return Color.FromArgb(a, r, g, b);
        }

        // structure required for DWM Colorization Parameters
        private struct DWMCOLORIZATIONPARAMS
        {
            /// <summary>
            /// The layout matches what the native call writes; only ColorizationColor is read in
            /// this class.
            /// </summary>
            public uint ColorizationColor,
                        ColorizationAfterglow,
                        ColorizationColorBalance,
                        ColorizationAfterglowBalance,
                        ColorizationBlurBalance,
                        ColorizationGlassReflectionIntensity,
                        ColorizationOpaqueBlend;

        }
    }
}
