using RetroUIStart.Helpers;
using Xunit;

namespace RetroUIStart.Tests
{
    public class MetroHelperTests
    {
        [Fact]
        public void Tlc_FindsTheValueIgnoringCase()
        {
            Assert.True("DefaultBrowser_NOPUBLISHERID".tlc("defaultbrowser_nopublisherid"));
            Assert.True(MetroHelper.tlc("Microsoft.WindowsCalculator", "CALCULATOR"));
            Assert.False("Microsoft.WindowsCalculator".tlc("defaultbrowser_nopublisherid"));
        }
    }
}
