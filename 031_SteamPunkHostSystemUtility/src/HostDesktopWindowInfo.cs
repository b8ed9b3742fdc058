/*
 * Serializable bundle of the application screen, the system taskbar and the docked-panel list. All
 * three start null, so readers must expect null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using SteamPunk.HostSystemUtility;

namespace SteamPunk.HostSystemUtility
{
    [Serializable]
    public class HostDesktopWindowInfo : IHostDesktopWindowInfo
    {
        public ScreenInfo ApplicationScreenInfo { get; set; }

        public SystemTaskbar SystemTaskbar { get; set; }

        public List<DockedPanel> DockedPanels { get; set; }

        public HostDesktopWindowInfo()
        {
            ApplicationScreenInfo = null;
            SystemTaskbar = null;
            DockedPanels = null;
        }
    }
}
