/*
 * Checks that ContainsIgnoreCase, called as an extension or as a static method, finds a substring
 * whatever its case and rejects one that is absent.
 */
using RetroUIStart.Helpers;
using Xunit;

namespace RetroUIStart.Tests
{
    public class MetroHelperTests
    {
        [Fact]
        public void ContainsIgnoreCase_FindsTheValueIgnoringCase()
        {
            Assert.True("DefaultBrowser_NOPUBLISHERID".ContainsIgnoreCase("defaultbrowser_nopublisherid"));
            Assert.True(MetroHelper.ContainsIgnoreCase("Microsoft.WindowsCalculator", "CALCULATOR"));
            Assert.False("Microsoft.WindowsCalculator".ContainsIgnoreCase("defaultbrowser_nopublisherid"));
        }
    }
}
