using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Thinix.Localization
{
    /// <summary>
    /// Loads the texts of one language from &lt;languagesFolder&gt;\&lt;name&gt;.xml, a file of
    /// &lt;String Key="..."&gt;text&lt;/String&gt; elements under a &lt;Language&gt; root.
    /// </summary>
    public class LanguageLoader
    {
        private const string DefaultLanguage = "en-US";

        /// <summary>
        /// Uses cultureName when a file exists for it, otherwise English.
        /// </summary>
        public LanguageLoader(string languagesFolder, string cultureName)
        {
            var path = Path.Combine(languagesFolder, cultureName + ".xml");
            Name = cultureName;
            if (!File.Exists(path))
            {
                Name = DefaultLanguage;
                path = Path.Combine(languagesFolder, DefaultLanguage + ".xml");
            }

            CurrentLanguage = new Dictionary<string, string>();
            foreach (var text in XElement.Load(path).Elements("String"))
            {
                CurrentLanguage[(string)text.Attribute("Key")] = text.Value;
            }
        }

        /// <summary>
        /// Name of the loaded language, e.g. "en-US".
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Texts of the loaded language by key.
        /// </summary>
        public Dictionary<string, string> CurrentLanguage { get; private set; }
    }
}
