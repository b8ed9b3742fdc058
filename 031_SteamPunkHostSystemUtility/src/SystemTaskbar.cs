using System;

namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// The system taskbar: the docked panel the desktop shell itself owns.
    /// </summary>
    [Serializable]
    public class SystemTaskbar : DockedPanel
    {
        public SystemTaskbar()
        {
        }
    }
}
