/*
 * Checks LanguageLoader against the Languages folder under the test's base directory: en-US loads,
 * a culture without a file falls back to en-US, and the English file has text for every key the
 * source asks for.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Thinix.Localization;
using Xunit;

namespace RetroUIStart.Tests
{
    public class LanguageLoaderTests
    {
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Languages");

        [Fact]
        public void AKeyOfTheShippedFileIsFound()
        {
            var languages = new LanguageLoader(Folder, "en-US");

            Assert.Equal("en-US", languages.Name);
            Assert.Equal("Shut down", languages.CurrentLanguage["SHUTDOWN"]);
        }

        [Fact]
        public void ACultureWithoutAFileFallsBackToEnglish()
        {
            var languages = new LanguageLoader(Folder, "fr-FR");

            Assert.Equal("en-US", languages.Name);
            Assert.Equal("Shut down", languages.CurrentLanguage["SHUTDOWN"]);
        }

        [Fact]
        public void TheShippedFileHoldsEveryKeyTheCodeAsksFor()
        {
            var src = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the output folder to the first one that contains a src folder.
            while (!Directory.Exists(Path.Combine(src.FullName, "src")))
            {
                src = src.Parent;
            }
            // Collects each distinct key written literally as CurrentLanguage["KEY"] in any .cs
            // file under src; keys built at run time are not found.
            var keys = Directory.GetFiles(Path.Combine(src.FullName, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"CurrentLanguage\[""(\w+)""\]").Select(m => m.Groups[1].Value))
                .Distinct()
                .ToList();
            var languages = new LanguageLoader(Folder, "en-US");

            // Pins the number of keys, so adding or removing one in the code means updating this
            // count.
            Assert.Equal(19, keys.Count);
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(languages.CurrentLanguage[key])));
        }
    }
}
