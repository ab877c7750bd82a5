/*
 * Multi-value binding converter that builds a top-to-bottom linear gradient from six colors at
 * fixed offsets, and converts in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PixelLab.Wpf;                 //doc: http://pixellab.codeplex.com/documentation?referringTitle=Documentation


namespace RetroUIStart.Helpers
{
    public class FadingBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            var value = new LinearGradientBrush();
            try
            {
                // All six casts run before any stop is added, so fewer than six values or any
                // non-Color value throws, and the catch returns a brush with no stops.
                Color c1 = (Color)values[0];
                Color c2 = (Color)values[1];
                Color c3 = (Color)values[2];
                Color c4 = (Color)values[3];
                Color c5 = (Color)values[4];
                Color c6 = (Color)values[5];

                value.StartPoint = new Point(.5, 0);
                value.EndPoint = new Point(.5, 1);

                // Stops at 0, .03, .47, .96, .98 and 1 leave thin bands at the top and bottom
                // edges around a wide middle blend.
                value.GradientStops.Add(new GradientStop(c1, 0));
                value.GradientStops.Add(new GradientStop(c2, .03));
                value.GradientStops.Add(new GradientStop(c3, .47));
                value.GradientStops.Add(new GradientStop(c4, .96));
                value.GradientStops.Add(new GradientStop(c5, .98));
                value.GradientStops.Add(new GradientStop(c6, 1));

                return value;
            }
            catch (Exception e)
            {
                return value;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
