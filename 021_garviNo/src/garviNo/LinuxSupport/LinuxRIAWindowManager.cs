using garviNo.Desktop;

namespace garviNo.LinuxSupport
{
    /// <summary>
    /// The rich UI window manager on Linux: the base holds the windows and runs their actions on the
    /// platform host's main thread.
    /// </summary>
    public class LinuxRIAWindowManager : RIAWindowManagerBase
    {
    }
}
