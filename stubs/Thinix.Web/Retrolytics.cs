// Stand-in for the launch statistics of the student edition. The web interstitial and the service
// that would receive the counters are outside services and are not rebuilt: the counters are only
// counted here, and RunURLInterstitial opens the URL through the shell.
using System.Diagnostics;

namespace Thinix.Web
{
    public class Retrolytics
    {
        public int C1002;
        public int C1004;
        public int C1005;
        public int C1006;
        public int C1007;
        public int C1008;

        public void RunURLInterstitial(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
