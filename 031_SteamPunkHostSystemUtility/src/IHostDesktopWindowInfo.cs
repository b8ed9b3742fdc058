using System.Collections.Generic;

namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// The application screen, the taskbar and the docked panels of the host desktop.
    /// </summary>
    public interface IHostDesktopWindowInfo
    {
        ScreenInfo ApplicationScreenInfo { get; set; }

        SystemTaskbar SystemTaskbar { get; set; }

        List<DockedPanel> DockedPanels { get; set; }
    }
}
