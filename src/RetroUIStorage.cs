using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;

using RetroUIStart.Helpers;
using RetroUIStart.Models;

namespace RetroUIStart
{
    /// <summary>
    /// Reads and writes the pins, first-run time and colours of RetroUIData as plain XML in the
    /// file RetroUIData.GetPath names.
    /// </summary>
    public static class RetroUIStorage
    {
        /// <summary>
        /// The saved colour properties of RetroUIData, each with the colour used when none is
        /// saved. Properties of type SolidColorBrush are stored by their brush colour.
        /// </summary>
        private static readonly (string Name, string Default)[] Colours =
        {
            ("Color", "#FF1E4E79"),
            ("BorderColor", "#FF3C7FB1"),
            ("GS0Color", "#FFFFFFFF"),
            ("GS1Color", "#FFF3F3F3"),
            ("GS2Color", "#FFE6E6E6"),
            ("GS3Color", "#FFDADADA"),
            ("GS4Color", "#FFCDCDCD"),
            ("GS5Color", "#FFC0C0C0"),
            ("GS0ColorOver", "#FFEAF6FD"),
            ("GS1ColorOver", "#FFD9F0FC"),
            ("GS2ColorOver", "#FFBEE6FD"),
            ("GS3ColorOver", "#FFA7D9F5"),
            ("GS4ColorOver", "#FF8FCDEF"),
            ("GS5ColorOver", "#FF78C1E9"),
            ("ABBGBorderColor", "#FF707070"),
            ("ABBGBorderOverColor", "#FF3C7FB1"),
            ("ABBGShadowColor", "#FF000000"),
            ("ABBGShadowOverColor", "#FF3C7FB1"),
        };

        /// <summary>
        /// Without a saved file there are no pins, FirstRun is now and the colours are the
        /// defaults above.
        /// </summary>
        public static RetroUIData LoadRetroUIData(string language)
        {
            var path = RetroUIData.GetPath(true);
            var root = File.Exists(path) ? XElement.Load(path) : null;
            var buttons = new List<PinnedButton>();
            var firstRun = DateTime.Now.ToString(CultureInfo.InvariantCulture);

            if (root != null)
            {
                firstRun = (string)root.Attribute("FirstRun");
                foreach (var e in root.Elements("PinnedButton"))
                {
                    var iconBG = (string)e.Attribute("IconBG");
                    var button = new PinnedButton
                    {
                        Title = (string)e.Attribute("Title"),
                        Action = (string)e.Attribute("Action"),
                        IconPath = (string)e.Attribute("IconPath"),
                        FileType = (int)e.Attribute("FileType"),
                        TVPosition = (int)e.Attribute("TVPosition"),
                        IconBG = iconBG == null ? null : DWMColor.GetColorBrushFromHex(iconBG)
                    };
                    // The icon itself is not saved; the view models reuse it for modern app pins
                    // whose image file still exists.
                    if (File.Exists(button.IconPath))
                    {
                        button.Icon = IconHelper.GetIcon(button.IconPath, 32);
                    }
                    buttons.Add(button);
                }
            }

            var data = new RetroUIData(buttons, language, firstRun);
            var saved = root?.Element("Colours");
            foreach (var colour in Colours)
            {
                var hex = (string)saved?.Attribute(colour.Name) ?? colour.Default;
                var property = typeof(RetroUIData).GetProperty(colour.Name);
                if (property.PropertyType == typeof(SolidColorBrush))
                {
                    property.SetValue(data, DWMColor.GetColorBrushFromHex(hex));
                }
                else
                {
                    property.SetValue(data, DWMColor.GetColorFromHex(hex));
                }
            }

            return data;
        }

        /// <summary>
        /// Writes the pins in list order, FirstRun and the colours, replacing the saved file.
        /// </summary>
        public static void SaveRetroUIData(RetroUIData data)
        {
            var colours = new XElement("Colours");
            foreach (var colour in Colours)
            {
                var value = typeof(RetroUIData).GetProperty(colour.Name).GetValue(data);
                colours.SetAttributeValue(colour.Name, ToHex(value is SolidColorBrush brush ? brush.Color : (Color)value));
            }

            var root = new XElement("RetroUIData", colours);
            root.SetAttributeValue("FirstRun", data.FirstRun);
            foreach (var pb in data.PinButtons)
            {
                // SetAttributeValue skips null values, so a missing IconPath or IconBG reads back
                // as null.
                var e = new XElement("PinnedButton");
                e.SetAttributeValue("Title", pb.Title);
                e.SetAttributeValue("Action", pb.Action);
                e.SetAttributeValue("IconPath", pb.IconPath);
                e.SetAttributeValue("FileType", pb.FileType);
                e.SetAttributeValue("TVPosition", pb.TVPosition);
                e.SetAttributeValue("IconBG", pb.IconBG == null ? null : ToHex(pb.IconBG.Color));
                root.Add(e);
            }

            root.Save(RetroUIData.GetPath(true));
        }

        /// <summary>
        /// Formats a colour as #AARRGGBB.
        /// </summary>
        private static string ToHex(Color colour)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", colour.A, colour.R, colour.G, colour.B);
        }
    }
}
