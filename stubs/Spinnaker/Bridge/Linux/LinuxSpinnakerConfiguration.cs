// Stand-in for Spinnaker.Bridge.Linux.LinuxSpinnakerConfiguration (outside MVVM-to-HTML library):
// the Linux configuration, whose bridges join view models to WebKit web views.
using System;
using Spinnaker.Core;
using WebKit;

namespace Spinnaker.Bridge.Linux
{
    public class LinuxSpinnakerConfiguration : SpinnakerConfiguration
    {
        /// <summary>Makes the Linux configuration current (once; a later call keeps it and its handlers).</summary>
        public static void Init()
        {
            if (!(CurrentConfig is LinuxSpinnakerConfiguration))
            {
                CurrentConfig = new LinuxSpinnakerConfiguration();
            }
        }

        public override BrowserBridge CreateBrowserBridge(object host)
        {
            WebView webView = host as WebView;
            if (webView == null)
            {
                throw new ArgumentException("The Linux bridge needs a WebKit.WebView", "host");
            }
            return new LinuxBrowserBridge(webView);
        }
    }
}
